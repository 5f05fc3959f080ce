/*
 * Reads the rows of a RegisterMap from a Modbus slave and stores each reply into the row's items.
 * Each row uses its own function, unless ForceFunctionControl overrides it. When Terminate is set,
 * an extra short read is sent between rows. Read reports row errors through Error and keeps going,
 * and Execute publishes the filled map as a result.
 */
using JalvaRel.IO.Core;
using Modbus.Device;
using System;
using System.Linq;
using System.Threading;

namespace JalvaRel.IO.Readers
{
	public class RegisterReader : BaseReader<RegisterMap, RegisterMap>
	{
		public enum State:byte
		{
			Sucess,
			ConditionMissed,
			Faulted
		}

		public bool Terminate { get; set; }
		

		/// <summary>
		/// Read returns the context even when every row failed, so GotResult is false only when the
		/// context is null or Read threw.
		/// </summary>
		public override ExecutionState Execute(byte slaveAddress, RegisterMap context, ModbusMaster master)
		{
			var result = new ExecutionState();

			var r = Read(slaveAddress, context, master);

			if (r != null)
			{
				result.IsResultNew = true;
				result.GotResult = true;
				OnResult(r);
			}

			return result;
		}

		public ModbusDefaultFunction? ForceFunctionControl { get; set; }
		

		/// <summary>
		/// Sends a short read at address 0, using 4 registers when the next row has 3, and 3
		/// otherwise. A short reply or an exception adds a 1-second pause. A good reply adds 20 ms.
		/// </summary>
		private void TerminateRequest(byte slaveAddress, ModbusMaster master, ModbusDefaultFunction fc, int followingRowCount)
		{
			if (!Terminate) return;

			try
			{
				//need to make next request different from latest
				ushort count = 3;
				if (followingRowCount == count) count++;
				
				ushort[] r = null;
				if (fc == ModbusDefaultFunction.InputRegisters)
					r = master.ReadInputRegisters(slaveAddress, 0, count);
				else r = master.ReadHoldingRegisters(slaveAddress, 0, count);
				if (r == null || r.Length != count) Thread.Sleep(1000);

				Thread.Sleep(20);
			}
			catch
			{
				Thread.Sleep(1000);
			}
		}

		/// <summary>
		/// Reads only the rows that still have an unset value, putting rows containing address
		/// first. It returns as soon as the register at address fails the condition and sets
		/// ConditionMissed. State stays Faulted unless some row was read in full. A Sucess from an
		/// earlier row is kept even if later rows fail.
		/// </summary>
		public static RegisterMap ReadHoldingConditionally(byte slaveAddress, RegisterMap context, ModbusMaster master, ushort address, Func<ushort, bool> condition, out State state)
		{
			state = State.Faulted;


			try
			{
				if (context != null)
				{
					foreach (var row in context.GetRows()
						.Where(r => r.Count > 0 && r.Any(i => !i.Value.HasValue))
						.OrderByDescending(r => r.Any(i => i.Address == address)))
					{
						try
						{
							var res = master.ReadHoldingRegisters(slaveAddress, row.FirstOrDefault().Address, (ushort)row.Count);
							if (res.Length == row.Count)
							{
								for (int i = 0; i < row.Count; i++)
								{
									row[i].Value = res[i];
									state = State.Sucess;
									if (row[i].Address == address && !condition(res[i]))
									{
										state = State.ConditionMissed;
										return context;
									}
								}
							}
						}catch 
						{
						}
					}

					return context;
				}
				else return null;
			}catch
			{
				return null;
			}
		}

	public RegisterMap Read(byte slaveAddress, RegisterMap context, ModbusMaster master)
		{
			try
			{
				if (context != null)
				{
					int followingRowCount = -1;
					ModbusDefaultFunction fc = ModbusDefaultFunction.HoldingRegisters;
					foreach (var row in context.GetRows().Where(r => r.Count > 0))
					{
						try
						{
							ushort[] res = null;
							fc = row.DefaultFunction;
							if (ForceFunctionControl.HasValue) fc = ForceFunctionControl.Value;


							// The extra read is sent before the first row, where followingRowCount
							// is -1, and before any row with the same count as the previous one.
							if (Terminate && (followingRowCount == row.Count || followingRowCount < 0))
								TerminateRequest(slaveAddress, master, fc, row.Count);

							followingRowCount = row.Count;
							switch (fc)
							{
								case ModbusDefaultFunction.DiscreteInputs:
									// Discrete inputs and coils are converted to 0 and 1 so that
									// all functions fill the same ushort values.
									res = master.ReadInputs(slaveAddress, row.FirstOrDefault().Address, (ushort)row.Count).Select(c => c == false ? (ushort)0 : (ushort)1).ToArray();
									break;
								case ModbusDefaultFunction.Coils:
									res = master.ReadCoils(slaveAddress, row.FirstOrDefault().Address, (ushort)row.Count).Select(c => c == false ? (ushort)0 : (ushort)1).ToArray();
									break;
								case ModbusDefaultFunction.InputRegisters:
									res = master.ReadInputRegisters(slaveAddress, row.FirstOrDefault().Address, (ushort)row.Count);
									break;
								default:
									res = master.ReadHoldingRegisters(slaveAddress, row.FirstOrDefault().Address, (ushort)row.Count);
									break;
							}

						// A reply of the wrong length leaves the row's previous values unchanged.
						if (res.Length == row.Count)
							{
								for (int i = 0; i < row.Count; i++)
								{
									row[i].Value = res[i];
								}
							}
						}catch (Exception exc)
						{
							// A failed row is reported and skipped, and the remaining rows are
							// still read.
							OnError(exc);
						}
					}

					return context;
				}
				else return null;
			}catch (Exception exc)
			{
				OnError(exc);
				return null;
			}
		}
	}
}
