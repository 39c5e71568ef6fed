/*
 * Binds one OPC item to a property on a control of the form that owns the item's group. The
 * control is found by name anywhere in the form's control tree. PropertyName is resolved as a path
 * through nested properties or list elements, and the object, property and name at the end of the
 * path are cached. Connect picks a change event to listen to, either on a value object or on a
 * checkbox, text box or combo box, so that user edits are written to Item.Data. NewData goes the
 * other way: it converts each server value through the target property's TypeConverter and sets
 * it.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Reflection;
using System.Drawing.Design;
using Solvonex.Classes;
using Solvonex.Types;
using Solvonex.Interfaces;
using Solvonex.Design;

namespace Solvonex.OPC
{
    [TypeConverter(typeof(CollectionItemConverter))]
    [Description("OPC Link")]
    public class OPCLink : SubClassBase, IOPCLink
    {
        #region Declarations

        // Link
        private OPCItem m_Item;
        /// <summary>
        /// Together with m_PropertyObject and m_PropertyNameRight, this holds the resolved end of
        /// the PropertyName path: the property, the object that owns it, and its last name segment.
        /// All three are cleared together when the link disconnects or its names change, and
        /// NewData does nothing while any of them is unset.
        /// </summary>
        PropertyInfo m_PropertyInfo;
        object m_PropertyObject;
        string m_PropertyNameRight;

        // Attributes
        private string m_ControlName;
        private string m_PropertyName;

        /// <summary>
        /// Cache for the Control property; reset only when ControlName changes.
        /// </summary>
        private Control m_Control;
        /// <summary>
        /// Owner of the target property when that owner is, or belongs to, an IControlBase; NewData
        /// flags it while writing.
        /// </summary>
        private IControlBase m_ControlBase;
        /// <summary>
        /// Set while NewData writes a server value, so the control's change event does not send
        /// that value back to the server.
        /// </summary>
        private bool m_OPCUpdateActive;
        /// <summary>
        /// Unhooks the change event that Connect hooked; called and cleared by Disconnect.
        /// </summary>
        private MethodInvoker m_Unhook;

        #endregion

        #region Construction / Destruction

        public OPCLink()
        {
            DoCreate();
            m_PropertyNameRight = string.Empty;
        }

        public void Dispose()
        {
            Disconnect();
        }

        #endregion

        #region Create, Destroy And Defaults

        protected override string GetPlugInTitle()
        {
            return "OPC Link";
        }

        protected override string GetPlugInClassName()
        {
            return "Solvonex.Design.OPCLinkEditorPlugIn";
        }

		protected override void SetDefaults()
		{
			base.SetDefaults();

            ControlName = "";
            PropertyName = "";
        }

        #endregion

        #region Properties

        public string ControlName
        {
            get { return m_ControlName; }
            set
            {
                // Null becomes empty and blanks are trimmed before the comparison.
                if (value == null) value = string.Empty;
                else
                    value = value.Trim();

                PropertyUpdateDefault("ControlName", value);
                if (ControlName != value)
                {
                    // A new control name makes both the cached control and the resolved path
                    // invalid, so both are dropped; the next Connect searches the form again.
                    Disconnect();

                    m_ControlName = value;
                    m_Control = null;
                    m_PropertyInfo = null;
                    m_PropertyObject = null;
                    m_PropertyNameRight = string.Empty;

                    DoPropertyChange(this, "ControlName");
                }
            }
        }

        private bool ShouldSerializeControlName()
        {
            return PropertyShouldSerialize("ControlName");
        }

        private void ResetControlName()
        {
            PropertyReset("ControlName");
        }

        public string PropertyName
        {
            get { return m_PropertyName; }
            set
            {
                if (value == null) value = string.Empty;
                else
                    value = value.Trim();

                PropertyUpdateDefault("PropertyName", value);
                if (PropertyName != value)
                {
                    // The control stays cached because only the path changes; the path is resolved
                    // again on the next Connect.
                    Disconnect();
                    
                    m_PropertyName = value;
                    m_PropertyInfo = null;
                    m_PropertyObject = null;
                    m_PropertyNameRight = string.Empty;

                    DoPropertyChange(this, "PropertyName");
                }
            }
        }

        private bool ShouldSerializePropertyName()
        {
            return PropertyShouldSerialize("PropertyName");
        }

        private void ResetPropertyName()
        {
            PropertyReset("PropertyName");
        }

        #endregion

        #region ToString

        public override string ToString()
        {
            // Shows ControlName.PropertyName, for example Gauge1.Value. When only one part is set,
            // the other side of the dot is left empty, as in "Gauge1.".
            if (ControlName == string.Empty && PropertyName == string.Empty) return "<No Name>";
            else return ControlName + '.' + PropertyName;
        }

        #endregion

        #region IOPCLink Interface

        /// <summary>
        /// Set by the item's links collection when this link is added, and cleared when it is
        /// removed.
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

        #region Public Properties

        public OPCItem Item { get { return m_Item; } }

        /// <summary>
        /// Searches depth first and checks a control's children before the control itself,
        /// returning the first match. Names are compared without regard to case, so the ControlName
        /// "gauge1" finds a control named Gauge1.
        /// </summary>
        private Control FindControl(Control.ControlCollection list)
        {
            foreach (Control control in list)
            {
                Control subControl;
                if (control.Controls.Count > 0)
                {
                    subControl = FindControl(control.Controls);
                    if (subControl != null) return subControl;
                }

                if (control.Name.ToUpper().Equals(ControlName.ToUpper())) return control;
            }

            return null;
        }
 
        public Control Control
        {
            // Walks from the item to its group, the group's OPCData and its Form. Any missing step
            // gives null without caching, so a later call tries again. A control that is found
            // stays cached until ControlName changes.
            get
            {
                // Check if already computed.
                if (m_Control != null) return m_Control;

                // Get item.
                if (Item == null) return null;
                if (Item.Group == null) return null;
                if (Item.Group.OPCData == null) return null;
                Form owner = Item.Group.OPCData.Form;

                // Ensure form is valid.
                if (owner == null) return null;

                // Search form for a control with the matching name. Both subForms and containers are searched.
                m_Control = FindControl(owner.Controls);
                return m_Control;
            }
        }

        #endregion

        #region Private Methods

        // Nestable Object Paths
        private void SetPropertyInfo(object instance, string nameString)
        {
            // Nestable Object Path (NOOP)
            int index = nameString.IndexOf('(');

            // The index form applies only when '(' comes before the first dot. For
            // "Items(2).Value", '(' is at 5 and the dot at 8, so nameLeft is "Items", the index
            // text is "2" and the rest after ")." is "Value". A '(' with no dot fails this test
            // because IndexOf gives -1, and the whole string then falls through to the plain cases
            // below.
            if (index != -1 && index < nameString.IndexOf('.'))
            {
                // Extract portion before index
                string nameLeft = nameString.Substring(0, index).Trim();

                // Find close index
                int closeIndex = nameString.IndexOf(')');
                // A missing close parenthesis or an empty index leaves the path unresolved.
                if (closeIndex == -1) return;

                // Get string value inside
                string indexString = nameString.Substring(index + 1, closeIndex - index - 1).Trim();
                if (indexString == string.Empty) return;

                // Ensure we have a dot
                if (nameString.Substring(closeIndex + 1, 1) != ".") return;

                // Extract portion after dot
                string newName = nameString.Substring(closeIndex + 2).Trim();

                // Get new object
                object newObject;
                // An empty left part, as in "(2).Value", indexes the instance itself.
                if (nameLeft != string.Empty)
                {
                    // Get property info and value; like the last segment, the name ignores case.
                    PropertyInfo pi = instance.GetType().GetProperty(nameLeft, BindingFlags.IgnoreCase | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
                    if (pi == null) return;
                    newObject = pi.GetValue(instance, null);
                }
                else
                {
                    newObject = instance;
                }

                // Get Index object
                if (!(newObject is IList)) return;
                IList list = newObject as IList;
                // The index text must parse as an integer within the list, or the path stays
                // unresolved. The element found becomes the new instance, and the rest of the path
                // is resolved against it.
                int listIndex;
                if (!int.TryParse(indexString, out listIndex) || listIndex < 0 || listIndex >= list.Count) return;
                newObject = list[listIndex];

                // Recalculate
                SetPropertyInfo(newObject, newName);

                // Return
                return;
            }

            // Check for dots.
            int i = nameString.IndexOf('.');
            // A plain dotted path takes one segment per call: "Font.Size" reads Font from the
            // instance and then resolves "Size" on that object.
            if (i != -1)
            {
                // Extract portions either side of dot.
                string nameLeft = nameString.Substring(0, i).Trim();
                string nameRight = nameString.Substring(i + 1).Trim();

                // Ensure Names exist.
                if (nameLeft == null) return;
                if (nameRight == null) return;

                // Ensure names are not empty
                if (nameLeft == string.Empty) return;
                if (nameRight == string.Empty) return;

                // Get property info and value; an unknown name leaves the path unresolved.
                PropertyInfo pi = instance.GetType().GetProperty(nameLeft, BindingFlags.IgnoreCase | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
                if (pi == null) return;
                object newObject = pi.GetValue(instance, null);

                // Recalcualte.
                SetPropertyInfo(newObject, nameRight);
            }
            else
            {
                // Last segment: the owner object and the property are recorded. The lookup ignores
                // case and accepts public, non-public, instance and static properties, so "value"
                // finds Value.
                if (nameString != string.Empty && instance != null)
                {
                    // Get property info and value.
                    m_PropertyNameRight = nameString;
                    m_PropertyObject = instance;
                    m_PropertyInfo = m_PropertyObject.GetType().GetProperty(m_PropertyNameRight, BindingFlags.NonPublic | BindingFlags.Static |
                                                                                                 BindingFlags.IgnoreCase | BindingFlags.Instance |
                                                                                                 BindingFlags.Public);


                    // First check if we are a control base being updated.
                    if (m_PropertyObject is IControlBase)
                    {
                        m_ControlBase = m_PropertyObject as IControlBase;
                    }

                    // Then check if we are a subclass that has a controlbase.
                    if (m_PropertyObject is ISubClassBase)
                    {
                        // This runs after the IControlBase test, so an object that is both uses
                        // its ControlBase.
                        m_ControlBase = (m_PropertyObject as ISubClassBase).ControlBase;
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing until the control can be found, and resolves the path only when none is
        /// cached. The variables p and instance come from looking up the whole PropertyName
        /// directly on the control, which matches only a simple, exact-case name; nested paths are
        /// handled through m_PropertyObject instead.
        /// </summary>
        private void Connect()
        {
            // Get control
            Control control = Control;
            
            // Ensure it is not nothing
            if (control == null) return;

            // Get property and type.
            if (m_PropertyInfo == null) SetPropertyInfo(Control, PropertyName);

            // Get Property and instance.
            object instance = null;
            PropertyInfo p = control.GetType().GetProperty(PropertyName);
            if (p != null) instance = p.GetValue(control, null);

            // Handle Controls with Nested Componennts
            if (m_PropertyObject is ValueDouble)
            {
                // When the end of the path is owned by a value object, that object's change event
                // is used and nothing else is connected.
                ConnectToValueDouble(m_PropertyObject as ValueDouble);
                return;
            }

            if (m_PropertyObject is ValueBoolean)
            {
                ConnectToValueBoolean(m_PropertyObject as ValueBoolean);
                return;
            }

            if (m_PropertyObject is ValueInteger)
            {
                ConnectToValueInteger(m_PropertyObject as ValueInteger);
                return;
            }

            if (m_PropertyObject is ValueLong)
            {
                ConnectToValueLong(m_PropertyObject as ValueLong);
                return;
            }

            if (m_PropertyObject is ValueString)
            {
                ConnectToValueString(m_PropertyObject as ValueString);
                return;
            }

            if (m_PropertyObject is ValueDateTime)
            {
                ConnectToValueDateTime(m_PropertyObject as ValueDateTime);
                return;
            }

            // Handle General Controls
            if (Control is IControlBase && instance is Value)
            {
                // A control base whose named property holds a value object is connected through
                // that object's change event.
                if (instance is ValueDouble)
                {
                    ConnectToValueDouble(instance as ValueDouble);
                }

                if (instance is ValueBoolean)
                {
                    ConnectToValueBoolean(instance as ValueBoolean);
                }

                if (instance is ValueInteger)
                {
                    ConnectToValueInteger(instance as ValueInteger);
                }

                if (instance is ValueLong)
                {
                    ConnectToValueLong(instance as ValueLong);
                }

                if (instance is ValueString)
                {
                    ConnectToValueString(instance as ValueString);
                }

                if (instance is ValueDateTime)
                {
                    ConnectToValueDateTime(instance as ValueDateTime);
                }
            }
            else
            {
                // Handle Control Types.
                if (Control is CheckBox && PropertyName.ToUpper() == "Checked".ToUpper())
                {
                    // Standard controls are connected only for these property names, compared
                    // without case. Any other control or property gets no event, so its user edits
                    // are not sent.
                    ConnectToCheckBox(Control as CheckBox);
                }

                if (Control is TextBox && PropertyName.ToUpper() == "Text".ToUpper())
                {
                    ConnectToTextBox(Control as TextBox);
                }

                if (Control is ComboBox && PropertyName.ToUpper() == "Text".ToUpper())
                {
                    ConnectToComboBoxTextChanged(Control as ComboBox);
                }

                if (Control is ComboBox && PropertyName.ToUpper() == "SelectedIndex".ToUpper())
                {   
                    ConnectToComboBoxSelectedIndexChanged(Control as ComboBox);
                }
            }
        }

        /// <summary>
        /// The handler is found by method name through reflection, and every ConnectTo method below
        /// works the same way. Renaming a handler method therefore fails at run time, not at
        /// compile time.
        /// </summary>
        private void ConnectToComboBoxTextChanged(ComboBox comboBox)
        {
            // Create Event Handler for control.
            EventInfo eventInfo = comboBox.GetType().GetEvent("TextChanged");
            if (eventInfo != null)
            {
                Type delegateType = eventInfo.EventHandlerType;
                HookEvent(eventInfo, comboBox, Delegate.CreateDelegate(delegateType, this, "ComboBox_TextChanged"));
            }
        }

        private void ConnectToComboBoxSelectedIndexChanged(ComboBox comboBox)
        {
            // Create Event Handler for control.
            EventInfo eventInfo = comboBox.GetType().GetEvent("SelectedIndexChanged");
            if (eventInfo != null)
            {
                Type delegateType = eventInfo.EventHandlerType;
                HookEvent(eventInfo, comboBox, Delegate.CreateDelegate(delegateType, this, "ComboBox_SelectedIndexChanged"));
            }
        }

        private void ConnectToTextBox(TextBox textBox)
        {
            // Create Event Handler for control.
            EventInfo eventInfo = textBox.GetType().GetEvent("TextChanged");
            if (eventInfo != null)
            {
                Type delegateType = eventInfo.EventHandlerType;
                HookEvent(eventInfo, textBox, Delegate.CreateDelegate(delegateType, this, "TextBox_TextChanged"));
            }
        }

        private void ConnectToCheckBox(CheckBox checkBox)
        {
            // Create Event Handler for control.
            EventInfo eventInfo = checkBox.GetType().GetEvent("CheckedChanged");
            if (eventInfo != null)
            {
                Type delegateType = eventInfo.EventHandlerType;
                HookEvent(eventInfo, checkBox, Delegate.CreateDelegate(delegateType, this, "CheckBox_CheckedChanged"));
            }
        }

        private void ConnectToValueDouble(ValueDouble valueDouble)
        {
            // Create Event Handler for control.
            EventInfo eventInfo = valueDouble.GetType().GetEvent("UserChangeFinished");
            // Unlike the other value types, a double listens to UserChangeFinished rather than
            // Changed.
            if (eventInfo != null)
            {
                Type delegateType = eventInfo.EventHandlerType;
                HookEvent(eventInfo, valueDouble, Delegate.CreateDelegate(delegateType, this, "ValueDouble_ValueChanged"));
            }
        }

        private void ConnectToValueBoolean(ValueBoolean valueBoolean)
        {
            // Create Event Handler for control.
            EventInfo eventInfo = valueBoolean.GetType().GetEvent("Changed");
            if (eventInfo != null)
            {
                Type delegateType = eventInfo.EventHandlerType;
                HookEvent(eventInfo, valueBoolean, Delegate.CreateDelegate(delegateType, this, "ValueBoolean_ValueChanged"));
            }
        }

        private void ConnectToValueInteger(ValueInteger valueInteger)
        {
            // Create Event Handler for control.
            EventInfo eventInfo = valueInteger.GetType().GetEvent("Changed");
            if (eventInfo != null)
            {
                Type delegateType = eventInfo.EventHandlerType;
                HookEvent(eventInfo, valueInteger, Delegate.CreateDelegate(delegateType, this, "ValueInteger_ValueChanged"));
            }
        }

        private void ConnectToValueLong(ValueLong valueLong)
        {
            // Create Event Handler for control.
            EventInfo eventInfo = valueLong.GetType().GetEvent("Changed");
            if (eventInfo != null)
            {
                Type delegateType = eventInfo.EventHandlerType;
                HookEvent(eventInfo, valueLong, Delegate.CreateDelegate(delegateType, this, "ValueLong_ValueChanged"));
            }
        }

        private void ConnectToValueString(ValueString valueString)
        {
            // Create Event Handler for control.
            EventInfo eventInfo = valueString.GetType().GetEvent("Changed");
            if (eventInfo != null)
            {
                Type delegateType = eventInfo.EventHandlerType;
                HookEvent(eventInfo, valueString, Delegate.CreateDelegate(delegateType, this, "ValueString_ValueChanged"));
            }
        }

        private void ConnectToValueDateTime(ValueDateTime valueDateTime)
        {
            // Create Event Handler for control.
            EventInfo eventInfo = valueDateTime.GetType().GetEvent("Changed");
            if (eventInfo != null)
            {
                Type delegateType = eventInfo.EventHandlerType;
                HookEvent(eventInfo, valueDateTime, Delegate.CreateDelegate(delegateType, this, "ValueDateTime_ValueChanged"));
            }
        }

        private void HookEvent(EventInfo eventInfo, object target, Delegate handler)
        {
            eventInfo.AddEventHandler(target, handler);
            m_Unhook = delegate { eventInfo.RemoveEventHandler(target, handler); };
        }

        private void Disconnect()
        {
            // The hooked change event is unhooked, so user edits no longer reach the item.
            if (m_Unhook != null) m_Unhook();
            m_Unhook = null;

            // Clearing the path makes NewData return early until Connect resolves it again; the
            // cached control is kept.
            m_PropertyInfo = null;
            m_PropertyObject = null;
            m_PropertyNameRight = string.Empty;
            m_ControlBase = null;
        }

        /// <summary>
        /// Needs a resolved path. A receiver that implements IOPCDataDoubleReceiver gets the value
        /// as a double together with the item's timestamp, and no property is set. Otherwise the
        /// value is turned into a string and passed through the target type's converter; for
        /// example, true becomes "True" and a bool property gets true.
        /// </summary>
        public void NewData(object value)
        {
            // Ensure the PropertyInfo had been set.
            if (m_PropertyInfo == null) return;

            // Check Object is not-nothing.
            if (m_PropertyObject == null) return;

            // Ensure we have a valid property name.
            if (m_PropertyNameRight == string.Empty) return;

            // Check first if we can set the value directly.
            if (m_PropertyObject is IOPCDataDoubleReceiver)
            {
                (m_PropertyObject as IOPCDataDoubleReceiver).NewOPCData(Convert.ToDouble(value), m_Item.TimeStamp);
                return;
            }

            // All else is property updates.
            if (!m_PropertyInfo.CanWrite) return;

            // Get Value Type
            value.GetType();

            // Use Type Converter To Update Value.
            TypeConverter tc = TypeDescriptor.GetConverter(m_PropertyInfo.PropertyType);
            if (tc == null) return;

            // Set the Control Base (If We Have One)
            if (m_ControlBase != null) m_ControlBase.OPCUpdateActive = true;
            m_OPCUpdateActive = true;

            // Update the value.
            try
            {
                // A failed conversion or set is swallowed and the property keeps its old value.
                // Because the exception is caught here, OPCUpdateActive is still cleared below.
                m_PropertyInfo.SetValue(m_PropertyObject, tc.ConvertFromString(value.ToString()), null);
            }
            catch {}

            // Unset the Control Base (If We Have One)
            m_OPCUpdateActive = false;
            if (m_ControlBase != null) m_ControlBase.OPCUpdateActive = false;
        }
        #endregion

        #region Link Event Methods

        private void ValueDouble_ValueChanged(object sender, ValueDoubleEventArgs e)
        {
            // Only changes whose Source is not OPC are sent, so updates marked as coming from the
            // server are not written back to it.
            if (e.Source != EventSource.OPC) Item.Data = e.ValueNew; 
        }

        private void ValueBoolean_ValueChanged(object sender, ValueBooleanEventArgs e)
        {
            if (e.Source != EventSource.OPC) Item.Data = e.ValueNew;
        }

        private void ValueInteger_ValueChanged(object sender, ValueIntegerEventArgs e)
        {
            if (e.Source != EventSource.OPC) Item.Data = e.ValueNew;
        }

        private void ValueLong_ValueChanged(object sender, ValueLongEventArgs e)
        {
            if (e.Source != EventSource.OPC) Item.Data = e.ValueNew;
        }

        private void ValueString_ValueChanged(object sender, ValueStringEventArgs e)
        {
            if (e.Source != EventSource.OPC) Item.Data = e.ValueNew;
        }

        private void ValueDateTime_ValueChanged(object sender, ValueDateTimeEventArgs e)
        {
            if (e.Source != EventSource.OPC) Item.Data = e.ValueNew;
        }

        private void CheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Reads the current state from the linked control rather than from sender, and sends
            // it as a bool.
            if (!m_OPCUpdateActive) Item.Data = (Control as CheckBox).Checked;
        }

        private void TextBox_TextChanged(object sender, EventArgs e)
        {
            if (!m_OPCUpdateActive) Item.Data = (Control as TextBox).Text;
        }

        private void ComboBox_TextChanged(object sender, EventArgs e)
        {
            if (!m_OPCUpdateActive) Item.Data = (Control as ComboBox).Text;
        }

        private void ComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Sends the index as an int, which is -1 when nothing is selected.
            if (!m_OPCUpdateActive) Item.Data = (Control as ComboBox).SelectedIndex;
        }

        #endregion
    }
}
