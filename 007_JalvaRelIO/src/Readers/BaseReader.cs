/*
 * Generic base for register readers. It keeps a priority and raises Error and Result events. Its
 * non-generic Execute casts the context and forwards to the typed override.
 */
using JalvaRel.IO.Core;
using Modbus.Device;
using System;


namespace JalvaRel.IO.Readers
{
	public abstract class BaseReader<Tc,Tr> : ICustomReader<Tc, Tr>
		where Tc : IExecutionContext
		where Tr : IExecutionResult
	{
		private int _priority;
		public abstract ExecutionState Execute(byte slaveAddress, Tc context, ModbusMaster master);	
		public int Priority { get => _priority; set => _priority = value; }
		public event ReaderErrorEventHandler Error;

		internal virtual void OnError(Exception exc)
		{
			Error?.Invoke(this, new ReaderErrorEventArgs(exc));
		}

		/// <summary>
		/// A context of the wrong type throws InvalidCastException here.
		/// </summary>
		public ExecutionState Execute(byte slaveAddress, IExecutionContext context, ModbusMaster master)
		{
			return Execute(slaveAddress, (Tc)context, master);
		}

		public event ReaderResultEventHandler Result;

		public virtual void OnResult(IExecutionResult result)
		{
			Result?.Invoke(this, new ReaderResultEventArgs(result));
		}
	}
}
