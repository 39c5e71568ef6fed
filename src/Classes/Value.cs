/*
 * Value objects that a control exposes so that an OPCLink can reach them by a property path such as
 * "Value.Value". Each belongs to the control that creates it. A change of Value raises the change
 * event of its class (UserChangeFinished for ValueDouble, Changed for the others) with the new
 * value and its source: EventSource.OPC while the owning control has OPCUpdateActive set,
 * EventSource.Custom otherwise.
 */
using System;
using Solvonex.Interfaces;
using Solvonex.Types;

namespace Solvonex.Classes
{
	//*************************************
	public abstract class Value : ISubClassBase
	{
		/// <summary>
		/// The owning control, read again on every change to choose the event source. It may be
		/// null, and then every change reports Custom.
		/// </summary>
		private IControlBase m_ControlBase;

		//***************************
		protected Value(IControlBase controlBase)
		{
			// The owner is fixed here; nothing in these classes replaces it later.
			m_ControlBase = controlBase;
		}

		//***************************
		public IControlBase ControlBase
		{
			get { return m_ControlBase; }
		}

		//***************************
		protected EventSource Source
		{
			get
			{
				// OPCUpdateActive is read when the change happens, so a set made while the flag is
				// true reports OPC even if the set came from an event handler.
				if (m_ControlBase != null && m_ControlBase.OPCUpdateActive) return EventSource.OPC;
				return EventSource.Custom;
			}
		}
	}

	//*************************************
	public abstract class TypedValue<T> : Value
	{
		/// <summary>
		/// Starts at default(T): 0, false, null for string, DateTime.MinValue. Setting that same
		/// value first raises no event.
		/// </summary>
		private T m_Value;

		//***************************
		protected TypedValue(IControlBase controlBase) : base(controlBase)
		{
		}

		//***************************
		public T Value
		{
			get { return m_Value; }
			set
			{
				// object.Equals compares the boxed values and string contents. Writing 3.0 over
				// 3.0, "A" over an equal "A", or null over null returns here without an event. NaN
				// over NaN is skipped too, because double.Equals treats NaN as equal to itself.
				if (Equals(m_Value, value)) return;

				// The field is stored before DoChanged, so a handler that reads Value already sees
				// the new value.
				m_Value = value;
				// Source is evaluated once per accepted change and passed along with the value.
				DoChanged(Source, value);
			}
		}

		//***************************
		protected abstract void DoChanged(EventSource source, T valueNew);
	}

	//*************************************
	public class ValueEventArgs<T> : EventArgs
	{
		/// <summary>
		/// Both fields are set only by the constructor, so the event data cannot change after it is
		/// raised.
		/// </summary>
		EventSource m_Source;
		T m_ValueNew;

		//***************************
		public ValueEventArgs(EventSource source, T valueNew)
		{
			m_Source = source;
			m_ValueNew = valueNew;
		}

		//***************************
		public EventSource Source
		{
			get { return m_Source; }
		}

		//***************************
		public T ValueNew
		{
			get { return m_ValueNew; }
		}
	}

	//*************************************
	public class ValueDoubleEventArgs : ValueEventArgs<double>
	{
		/// <summary>
		/// Each subclass fixes T, so every value class can declare its event as EventHandler of its
		/// own argument type.
		/// </summary>
		public ValueDoubleEventArgs(EventSource source, double valueNew) : base(source, valueNew) { }
	}

	public class ValueBooleanEventArgs : ValueEventArgs<bool>
	{
		public ValueBooleanEventArgs(EventSource source, bool valueNew) : base(source, valueNew) { }
	}

	public class ValueIntegerEventArgs : ValueEventArgs<int>
	{
		public ValueIntegerEventArgs(EventSource source, int valueNew) : base(source, valueNew) { }
	}

	public class ValueLongEventArgs : ValueEventArgs<long>
	{
		public ValueLongEventArgs(EventSource source, long valueNew) : base(source, valueNew) { }
	}

	public class ValueStringEventArgs : ValueEventArgs<string>
	{
		public ValueStringEventArgs(EventSource source, string valueNew) : base(source, valueNew) { }
	}

	public class ValueDateTimeEventArgs : ValueEventArgs<DateTime>
	{
		public ValueDateTimeEventArgs(EventSource source, DateTime valueNew) : base(source, valueNew) { }
	}

	//*************************************
	public class ValueDouble : TypedValue<double>
	{
		/// <summary>
		/// Raised on every accepted change of Value, with source OPC as well as Custom, just as
		/// Changed is in the other classes.
		/// </summary>
		public event EventHandler<ValueDoubleEventArgs> UserChangeFinished;

		public ValueDouble(IControlBase controlBase) : base(controlBase) { }

		protected override void DoChanged(EventSource source, double valueNew)
		{
			// The new value is already stored when this runs; with no subscriber the change
			// happens silently.
			if (UserChangeFinished != null) UserChangeFinished(this, new ValueDoubleEventArgs(source, valueNew));
		}
	}

	//*************************************
	public class ValueBoolean : TypedValue<bool>
	{
		public event EventHandler<ValueBooleanEventArgs> Changed;

		public ValueBoolean(IControlBase controlBase) : base(controlBase) { }

		protected override void DoChanged(EventSource source, bool valueNew)
		{
			if (Changed != null) Changed(this, new ValueBooleanEventArgs(source, valueNew));
		}
	}

	//*************************************
	public class ValueInteger : TypedValue<int>
	{
		public event EventHandler<ValueIntegerEventArgs> Changed;

		public ValueInteger(IControlBase controlBase) : base(controlBase) { }

		protected override void DoChanged(EventSource source, int valueNew)
		{
			if (Changed != null) Changed(this, new ValueIntegerEventArgs(source, valueNew));
		}
	}

	//*************************************
	public class ValueLong : TypedValue<long>
	{
		public event EventHandler<ValueLongEventArgs> Changed;

		public ValueLong(IControlBase controlBase) : base(controlBase) { }

		protected override void DoChanged(EventSource source, long valueNew)
		{
			if (Changed != null) Changed(this, new ValueLongEventArgs(source, valueNew));
		}
	}

	//*************************************
	public class ValueString : TypedValue<string>
	{
		public event EventHandler<ValueStringEventArgs> Changed;

		public ValueString(IControlBase controlBase) : base(controlBase) { }

		protected override void DoChanged(EventSource source, string valueNew)
		{
			if (Changed != null) Changed(this, new ValueStringEventArgs(source, valueNew));
		}
	}

	//*************************************
	public class ValueDateTime : TypedValue<DateTime>
	{
		public event EventHandler<ValueDateTimeEventArgs> Changed;

		public ValueDateTime(IControlBase controlBase) : base(controlBase) { }

		protected override void DoChanged(EventSource source, DateTime valueNew)
		{
			if (Changed != null) Changed(this, new ValueDateTimeEventArgs(source, valueNew));
		}
	}
}
