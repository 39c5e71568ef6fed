/*
 * Links one server item to a property, reached through a path, on a named control of the item's
 * form. The Control getter searches the form's control tree for the name, ignoring case.
 * SetPropertyInfo walks the PropertyName path down to the last object and caches its PropertyInfo.
 * Connect then hooks a change event so user edits are written to Item.Data, and NewData carries
 * server values the other way through the target property's TypeConverter. Changing ControlName or
 * PropertyName calls Disconnect and clears the cache, so the next Connect resolves the path again.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;

namespace Solvonex.OPC
{
	[DescriptionAttribute("OPC Link")]
	[TypeConverter(typeof(Solvonex.Design.CollectionItemConverter))]
	public class OPCLink : Solvonex.Classes.SubClassBase, IOPCLink
	{

		#region Private Members

		/// <summary>
		/// Server item of this link, assigned only through the IOPCLink.Item setter; NewData reads
		/// its time stamp and every change handler writes into its Data.
		/// </summary>
		private OPCItem m_Item;
		/// <summary>
		/// Cache filled by SetPropertyInfo for the last segment of the path: the property, the
		/// object that owns it and the segment's name. NewData does nothing while any of the three
		/// is null or empty.
		/// </summary>
		private PropertyInfo m_PropertyInfo;
		private object m_PropertyObject;
		private string m_PropertyNameRight;

		private string m_ControlName;
		private string m_PropertyName;

		/// <summary>
		/// Control found by the Control getter, kept until ControlName changes so the form tree is
		/// searched only once.
		/// </summary>
		private Control m_Control;
		/// <summary>
		/// Set when the resolved object is, or belongs to, an IControlBase; NewData raises its
		/// OPCUpdateActive flag around each write.
		/// </summary>
		private Solvonex.Interfaces.IControlBase m_ControlBase = null;

		#endregion

		#region Override Methods

		protected override string GetPlugInTitle()
		{
			return "OPC Link";
		}

		protected override string GetPlugInClassName()
		{
			return "Solvonex.Design.OPCLinkEditorPlugIn";
		}

		#endregion

		#region IOPCLink Methods

		/// <summary>
		/// Writable only through the interface; the public Item property below is read-only.
		/// </summary>
		OPCItem IOPCLink.Item
		{
			get { return m_Item; }
			set { m_Item = value; }
		}

		void IOPCLink.Connect()
		{
			Connect();
		}

		void IOPCLink.Disconnect()
		{
			Disconnect();
		}

		#endregion

		#region Create and Dispose

		public OPCLink()
		{
			DoCreate();
			// The cached name starts empty, so NewData ignores data until a Connect has resolved
			// the path.
			m_PropertyNameRight = String.Empty;
		}

		public void Dispose()
		{
			Disconnect();
		}

		#endregion

		#region Defaults

		protected override void SetDefaults()
		{
			base.SetDefaults();

			// Both names start empty, which ToString shows as "<No Name>".
			ControlName  = "";
			PropertyName = "";
		}

		#endregion

		#region Properties

		#region ControlName
		
		private bool ShouldSerializeControlName() { return PropertyShouldSerialize("ControlName"); }
		private void ResetControlName() { PropertyReset("ControlName"); }
		public string ControlName
		{
			get { return m_ControlName; }
			set
			{
				// Null becomes empty and blanks are trimmed, so " textBox1 " and "textBox1" count
				// as the same name; the default is updated before the change test.
				if (value == null) value = String.Empty;
				else value = value.Trim();
				PropertyUpdateDefault("ControlName", value);

				// Only a real change drops the cached control and property chain, because the name
				// may now point at a different control.
				if (ControlName != value)
				{
					Disconnect();
					m_ControlName = value;
					m_Control = null;
					m_PropertyInfo = null;
					m_PropertyObject = null;
					m_PropertyNameRight = String.Empty;
					DoPropertyChange(this, "ControlName");
				}
			}
		}

		#endregion

		#region PropertyName

		private bool ShouldSerializePropertyName() { return PropertyShouldSerialize("PropertyName"); }
		private void ResetPropertyName() { PropertyReset("PropertyName"); }
		public string PropertyName
		{
			get { return m_PropertyName; }
			set
			{
				if (value == null) value = String.Empty;
				else value = value.Trim();
				PropertyUpdateDefault("PropertyName", value);

				// A new path keeps the cached control, which the control name still identifies,
				// but forgets the resolved property chain.
				if (PropertyName != value)
				{
					Disconnect();
					m_PropertyName = value;
					m_PropertyInfo = null;
					m_PropertyObject = null;
					m_PropertyNameRight = String.Empty;
					DoPropertyChange(this, "PropertyName");
				}
			}
		}

		#endregion

		#endregion

		#region ToString

		public override string ToString()
		{
			// ControlName "textBox1" and PropertyName "Text" give "textBox1.Text"; "<No Name>"
			// appears only when both are empty, so one empty name gives, for example, ".Text".
			if (ControlName == String.Empty && PropertyName == String.Empty) return "<No Name>";
			else return ControlName + "." + PropertyName;
		}

		#endregion

		#region OPC Methods

		public OPCItem Item
		{
			get { return m_Item; }
		}

        /// <summary>
        /// Depth-first search that tests a control's children before the control itself and returns
        /// the first match, comparing upper-cased names. If a container and one of its children
        /// share a name, the child is returned. Returns null when nothing matches.
        /// </summary>
        private Control FindControl(Control.ControlCollection list)
        {
            foreach (Control ctrl in list)
            {
                if (ctrl.Controls.Count > 0)
                {
                    Control rslt = FindControl(ctrl.Controls);
                    if (rslt != null)
                    {
                        return rslt;
                    }
                }

                if (ctrl.Name.ToUpper().Equals(ControlName.ToUpper()))
                {
                    return ctrl;
                }
            }

            return null;
        }

		public Control Control
		{
			get
			{
				// Returns the cached control if there is one. Otherwise it walks item, group, data
				// component and form, and returns null at the first missing link. A null result is
				// not cached, so later calls search again.
				if (m_Control != null) return m_Control;
				if (Item == null) return null;
				if (Item.Group == null) return null;
				if (Item.Group.OPCData == null) return null;
				Form form = Item.Group.OPCData.Form;
				if (form == null) return null;

				m_Control = FindControl(form.Controls);

				return m_Control;
			}
		}

		/// <summary>
		/// Resolves the path one segment per recursive call. A name followed by a bracketed number
		/// picks an IList element, a name before a dot reads that property, and the last segment is
		/// stored in the cache. Example: "Items(2).Text" reads instance.Items, takes list[2] and
		/// recurses with "Text". Any malformed part returns without filling the cache, which keeps
		/// NewData inactive.
		/// </summary>
		private void SetPropertyInfo(object instance, string nameString)
		{
			// if there is an index, check to see if its not a '.' index
			// if its not then its just an index (not test found for a '.' index yet)
			//    main.customer(0)(size).logo.texts(6) int obj1[6]
			int propIndex = nameString.IndexOf('(');
			// The index form is used only when '(' comes before the first '.'. With a bracket but
			// no dot, IndexOf('.') is -1, the test fails and the whole string is treated as one
			// property name.
			if (propIndex != -1 && propIndex < nameString.IndexOf('.'))
			{
				// find name
				string name = nameString.Substring(0, propIndex).Trim();

				// find index value
				int rightNameIndex = nameString.IndexOf(')');
				// An unclosed or empty bracket ends resolution with nothing cached.
				if (rightNameIndex == -1) return;
				string value2 = nameString.Substring(propIndex + 1, rightNameIndex - propIndex - 1).Trim();
				if (value2 == String.Empty) return;

				// must be a period after the index
				if (nameString.Substring(rightNameIndex + 1, 1) != ".") return;

				// Skips the ')' and the dot after it; for "Items(2).Text" the rest is "Text".
				string newNameString = nameString.Substring(rightNameIndex + 2).Trim();


				object obj = default(object);
				// An empty name, as in "(2).Text", indexes the current object itself.
				if (name != String.Empty)
				{
					PropertyInfo info = instance.GetType().GetProperty(name);
					obj = info.GetValue(instance, null);
				}
				else
				{
					obj = instance;
				}

				// Only IList objects can be indexed; any other value ends resolution quietly.
				if (!(obj is IList)) return;

				IList list = obj as IList;
				obj = list[int.Parse(value2)];
				SetPropertyInfo(obj, newNameString);
				return;
			}


			// Dotted form: the part left of the first dot is read as a public property, and the
			// rest is resolved on its value. For example, "Value.Text" reads Value and then
			// resolves "Text" on it.
			int rightOfName = nameString.IndexOf('.');
			if (rightOfName != -1)
			{
				string leftNameString = nameString.Substring(0, rightOfName).Trim();
				string rightNameString = nameString.Substring(rightOfName + 1).Trim();
				if (leftNameString == null) return;
				if (rightNameString == null) return;
				// An empty segment on either side, as in "Value." or ".Text", ends resolution.
				if (leftNameString == String.Empty) return;
				if (rightNameString == String.Empty) return;
				
				// get left of '.' instance
				object leftInstance = null;
				PropertyInfo info = instance.GetType().GetProperty(leftNameString);
				leftInstance = info.GetValue(instance, null);

				SetPropertyInfo(leftInstance, rightNameString);
				return;
			}


			// no '.'
			if ((nameString != String.Empty) && (instance != null))
			{
				// For the last segment the lookup ignores case and also matches non-public and
				// static properties, unlike the public, case-sensitive lookups for earlier
				// segments. m_PropertyInfo stays null when nothing matches.
				m_PropertyNameRight = nameString;
				m_PropertyObject = instance;
				m_PropertyInfo = m_PropertyObject.GetType().GetProperty(m_PropertyNameRight, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.IgnoreCase);

                if (m_PropertyObject is Solvonex.Interfaces.IControlBase)
                {
                    m_ControlBase = (Solvonex.Interfaces.IControlBase)m_PropertyObject;
                }

                // If the object passes both tests, this second one runs last, so its ControlBase
                // is the one kept.
                if (m_PropertyObject is Solvonex.Interfaces.ISubClassBase)
                {
                    m_ControlBase = ((Solvonex.Interfaces.ISubClassBase)m_PropertyObject).ControlBase;
                }

				return;
			}
		}

		/// <summary>
		/// Does nothing until the control is found. After resolving the path, it hooks one event
		/// source, chosen in this order: the resolved object if it is a value class; then a value
		/// class returned by the control's top-level property, when the control is an IControlBase;
		/// then the standard check box, text box and combo box events for matching property names.
		/// </summary>
		private void Connect()
		{
			Control control = this.Control;
			if (control == null) return;


			if (m_PropertyInfo == null)
			{
				// Resolves only when nothing is cached, so a later Connect reuses an earlier
				// resolution.
				SetPropertyInfo(this.Control, PropertyName);
			}

            // control property object
            PropertyInfo propInfo = null;
            object propObject = null;
            // Looks up the whole PropertyName as one exact public property. A dotted path such as
            // "Value.Text" finds nothing here, and propObject stays null.
            propInfo = control.GetType().GetProperty(PropertyName);
            if (propInfo != null)
            {
                propObject = propInfo.GetValue(control, null);
            }

			// update event - for advanced components
			if (m_PropertyObject is Solvonex.Classes.ValueDouble)
			{
				ConnectToValueDouble(m_PropertyObject as Solvonex.Classes.ValueDouble);
			}
			else if (m_PropertyObject is Solvonex.Classes.ValueBoolean)
			{
				ConnectToValueBoolean(m_PropertyObject as Solvonex.Classes.ValueBoolean);
			}
			else if (m_PropertyObject is Solvonex.Classes.ValueInteger)
			{
				ConnectToValueInteger(m_PropertyObject as Solvonex.Classes.ValueInteger);
			}
			else if (m_PropertyObject is Solvonex.Classes.ValueLong)
			{
				ConnectToValueLong(m_PropertyObject as Solvonex.Classes.ValueLong);
			}
			else if (m_PropertyObject is Solvonex.Classes.ValueString)
			{
				ConnectToValueString(m_PropertyObject as Solvonex.Classes.ValueString);
			}
			else if (m_PropertyObject is Solvonex.Classes.ValueDateTime)
			{
				ConnectToValueDateTime(m_PropertyObject as Solvonex.Classes.ValueDateTime);
			}
			// update event - gauge
			else if ((m_Control is Solvonex.Interfaces.IControlBase) && (propObject is Solvonex.Classes.Value))
			{
			    // These are separate ifs, so every type test that matches hooks its own event.
			    if (propObject is Solvonex.Classes.ValueDouble)
			    {
				    ConnectToValueDouble(propObject as Solvonex.Classes.ValueDouble);
			    }

			    if (propObject is Solvonex.Classes.ValueBoolean)
			    {
				    ConnectToValueBoolean(propObject as Solvonex.Classes.ValueBoolean);
			    }

			    if (propObject is Solvonex.Classes.ValueInteger)
			    {
				    ConnectToValueInteger(propObject as Solvonex.Classes.ValueInteger);
			    }

			    if (propObject is Solvonex.Classes.ValueLong)
			    {
				    ConnectToValueLong(propObject as Solvonex.Classes.ValueLong);
			    }

			    if (propObject is Solvonex.Classes.ValueString)
			    {
				    ConnectToValueString(propObject as Solvonex.Classes.ValueString);
			    }

			    if (propObject is Solvonex.Classes.ValueDateTime)
			    {
				    ConnectToValueDateTime(propObject as Solvonex.Classes.ValueDateTime);
			    }	
            }
			// update event - standard check box
			else if ((m_Control is CheckBox) && (PropertyName.ToUpper() == "Checked".ToUpper()) )
			{
				// The name test ignores case, so "checked" also selects the CheckedChanged hook.
				ConnectToCheckBox(m_Control as CheckBox);

			}
			// update event - standard text box
            else if ((m_Control is TextBox) && (PropertyName.ToUpper() == "Text".ToUpper()))
			{
				ConnectToTextBox(m_Control as TextBox);
			}
            // update event - standard combo box
            else if ((m_Control is ComboBox) && (PropertyName.ToUpper() == "Text".ToUpper()))
            {
                // Text and SelectedIndex hook different events, so a combo box link sends either
                // the typed text or the index, never both.
                ConnectToComboBoxTextChanged(m_Control as ComboBox);
            }
            // update event - standard combo box
            else if ((m_Control is ComboBox) && (PropertyName.ToUpper() == "SelectedIndex".ToUpper()))
            {
                ConnectToComboBoxSelectedIndexChanged(m_Control as ComboBox);
            }

			return;
		}

        /// <summary>
        /// Each hook finds the event by name through reflection and binds it to the private handler
        /// named in the string. Renaming a handler without updating its string makes CreateDelegate
        /// throw at run time. A missing event is skipped.
        /// </summary>
        private void ConnectToComboBoxTextChanged(ComboBox comboBox)
        {
            EventInfo evt = comboBox.GetType().GetEvent("TextChanged");
            if (evt != null)
            {
                Type handlerType = evt.EventHandlerType;
                evt.AddEventHandler(comboBox, Delegate.CreateDelegate(handlerType, this, "ComboBox_TextChanged"));
            }
        }

        private void ConnectToComboBoxSelectedIndexChanged(ComboBox comboBox)
        {
            EventInfo evt = comboBox.GetType().GetEvent("SelectedIndexChanged");
            if (evt != null)
            {
                Type handlerType = evt.EventHandlerType;
                evt.AddEventHandler(comboBox, Delegate.CreateDelegate(handlerType, this, "ComboBox_SelectedIndexChanged"));
            }
        }

		private void ConnectToTextBox(TextBox textBox)
		{
            EventInfo evt = textBox.GetType().GetEvent("TextChanged");

            if (evt != null)
            {
                Type handlerType = evt.EventHandlerType;
                evt.AddEventHandler(textBox, Delegate.CreateDelegate(handlerType, this, "TextBox_TextChanged"));
            }
		}

		private void ConnectToCheckBox(CheckBox checkBox)
		{
            EventInfo evt = checkBox.GetType().GetEvent("CheckedChanged");

            if (evt != null)
            {
                Type handlerType = evt.EventHandlerType;
                evt.AddEventHandler(checkBox, Delegate.CreateDelegate(handlerType, this, "CheckBox_CheckedChanged"));
            }
		}

		private void ConnectToValueDouble(Solvonex.Classes.ValueDouble valueDouble)
		{
			// The double value is hooked on UserChangeFinished, while the other value types below
			// are hooked on Changed.
			EventInfo evt = valueDouble.GetType().GetEvent("UserChangeFinished");

            if (evt != null)
            {
                Type handlerType = evt.EventHandlerType;
                evt.AddEventHandler(valueDouble, Delegate.CreateDelegate(handlerType, this, "ValueDouble_ValueChanged"));
            }
		}

		private void ConnectToValueBoolean(Solvonex.Classes.ValueBoolean valueBoolean)
		{
			EventInfo evt = valueBoolean.GetType().GetEvent("Changed");
            
            if (evt != null)
            {
                Type handlerType = evt.EventHandlerType;
                evt.AddEventHandler(valueBoolean, Delegate.CreateDelegate(handlerType, this, "ValueBoolean_ValueChanged"));
            }
		}

		private void ConnectToValueInteger(Solvonex.Classes.ValueInteger valueInteger)
		{
			EventInfo evt = valueInteger.GetType().GetEvent("Changed");

            if (evt != null)
            {
                Type handlerType = evt.EventHandlerType;
                evt.AddEventHandler(valueInteger, Delegate.CreateDelegate(handlerType, this, "ValueInteger_ValueChanged"));
            }
		}

		private void ConnectToValueLong(Solvonex.Classes.ValueLong valueLong)
		{
			EventInfo evt = valueLong.GetType().GetEvent("Changed");

            if (evt != null)
            {
                Type handlerType = evt.EventHandlerType;
                evt.AddEventHandler(valueLong, Delegate.CreateDelegate(handlerType, this, "ValueLong_ValueChanged"));
            }
		}

		private void ConnectToValueString(Solvonex.Classes.ValueString valueString)
		{
			EventInfo evt = valueString.GetType().GetEvent("Changed");

            if (evt != null)
            {
                Type handlerType = evt.EventHandlerType;
                evt.AddEventHandler(valueString, Delegate.CreateDelegate(handlerType, this, "ValueString_ValueChanged"));
            }
        }

		private void ConnectToValueDateTime(Solvonex.Classes.ValueDateTime valueDateTime)
		{
			EventInfo evt = valueDateTime.GetType().GetEvent("Changed");

            if (evt != null)
            {
                Type handlerType = evt.EventHandlerType;
                evt.AddEventHandler(valueDateTime, Delegate.CreateDelegate(handlerType, this, "ValueDateTime_ValueChanged"));
            }
		}

		private void Disconnect()
		{
			// Clears the resolved path and the update-flag target, so NewData writes nothing until
			// Connect resolves again; the cached control is kept.
			m_PropertyInfo = null;
			m_PropertyObject = null;
			m_PropertyNameRight = String.Empty;
			m_ControlBase = null;
		}

		/// <summary>
		/// An IOPCDataDoubleReceiver gets the value as a double, with the item's time stamp,
		/// instead of a property write. Otherwise the value passes through its string form and the
		/// target type's converter. For example, an incoming 42.5 becomes "42.5" and is parsed back
		/// to 42.5 for a double property.
		/// </summary>
		public void NewData(object value)
		{
			// dont check for m_ControlBase as it may not be set but still connect
			if (m_PropertyInfo == null) return;
			if (m_PropertyObject == null) return;
			if (m_PropertyNameRight == String.Empty) return;

			// control is a solvonex control that has provided its own OPC interface
			if (m_PropertyObject is Solvonex.Interfaces.IOPCDataDoubleReceiver)
			{
                (m_PropertyObject as Solvonex.Interfaces.IOPCDataDoubleReceiver).NewOPCData(Convert.ToDouble(value), m_Item.TimeStamp);
				return;
			}
			
			// control has a property we can write to
			if(m_PropertyInfo.CanWrite == false) return;

			Type valueType = value.GetType();
			// The converter comes from the target property's type, not from the type of the
			// incoming value.
			TypeConverter converter = TypeDescriptor.GetConverter( m_PropertyInfo.PropertyType );
			if (converter == null) return;


		    if (m_ControlBase != null)
		    {
		        // The flag is true only while the write runs. It is lowered afterwards even when
		        // the write throws, because the catch swallows every exception.
		        m_ControlBase.OPCUpdateActive = true;
		    }


			try
			{
				// Text the converter cannot parse, or a setter that throws, leaves the property
				// unchanged.
				m_PropertyInfo.SetValue(m_PropertyObject, converter.ConvertFromString(value.ToString()), null);
			}
			catch
			{
			}


			if (m_ControlBase != null)
			{
				m_ControlBase.OPCUpdateActive = false;
			}
		}

        // value changed events for user changed value interface classes

		private void ValueDouble_ValueChanged(object sender, Solvonex.Classes.ValueDoubleEventArgs e)
		{
			// Events whose Source is Custom are not sent; every other source is written to
			// Item.Data. The five handlers below follow the same rule.
			if (e.Source != Solvonex.Types.EventSource.Custom) Item.Data = e.ValueNew;
		}

		private void ValueBoolean_ValueChanged(object sender, Solvonex.Classes.ValueBooleanEventArgs e)
		{
			if (e.Source != Solvonex.Types.EventSource.Custom) Item.Data = e.ValueNew;
		}

		private void ValueInteger_ValueChanged(object sender, Solvonex.Classes.ValueIntegerEventArgs e)
		{
			if (e.Source != Solvonex.Types.EventSource.Custom) Item.Data = e.ValueNew;
		}

		private void ValueLong_ValueChanged(object sender, Solvonex.Classes.ValueLongEventArgs e)
		{
			if (e.Source != Solvonex.Types.EventSource.Custom) Item.Data = e.ValueNew;
		}

		private void ValueString_ValueChanged(object sender, Solvonex.Classes.ValueStringEventArgs e)
		{
			if (e.Source != Solvonex.Types.EventSource.Custom) Item.Data = e.ValueNew;
		}

		private void ValueDateTime_ValueChanged(object sender, Solvonex.Classes.ValueDateTimeEventArgs e)
		{
			if (e.Source != Solvonex.Types.EventSource.Custom) Item.Data = e.ValueNew;
		}

        // value changed events for standard controls

		private void CheckBox_CheckedChanged(object sender, EventArgs e)
		{
			// Reads the cached control rather than the sender; Connect hooked this handler on that
			// same check box.
			Item.Data = (m_Control as CheckBox).Checked;
		}

		private void TextBox_TextChanged(object sender, EventArgs e)
		{
			Item.Data = (m_Control as TextBox).Text;
		}

        private void ComboBox_TextChanged(object sender, EventArgs e)
        {
            Item.Data = (m_Control as ComboBox).Text;
        }

        private void ComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Sends the index as an int, which is -1 when nothing is selected.
            Item.Data = (m_Control as ComboBox).SelectedIndex;
        }

		#endregion
		
	}
}
