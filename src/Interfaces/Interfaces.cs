/*
 * Contracts between the library's base classes and the controls of a caller's form. A component
 * that owns collections is an IComponentBase; a collection hands its owner on through
 * ICollectionBase; a sub-class object names the control it belongs to through ISubClassBase.
 * IControlBase and IOPCDataDoubleReceiver are implemented by the caller's controls.
 */
using System;
using System.ComponentModel;

namespace Solvonex.Interfaces
{
	//************************************
	public interface IComponentBase : IComponent
	{
	}
	//************************************
	public interface ICollectionBase
	{
		IComponentBase ComponentBase { get; set; }
	}
	//************************************
	public interface ISubClassBase
	{
		IControlBase ControlBase { get; }
	}
	//************************************
	public interface IControlBase
	{
		/// <summary>
		/// True while an OPC update writes into the control, so its value objects report
		/// EventSource.OPC.
		/// </summary>
		bool OPCUpdateActive { get; set; }
	}
	//************************************
	public interface IOPCDataDoubleReceiver
	{
		void NewOPCData(double value, DateTime timeStamp);
	}
}
