/*
 * sqlite-net row types: one device per address, signals linked to a device through IDDevice, and
 * timestamped values linked to a signal through IDSignal; DbValue has no primary key.
 */
using System;
using SQLite;

namespace JalvaRel.BLE.Gui.Droid
{
  public class DbDevice
  {
    [PrimaryKey, AutoIncrement]
    public int ID { get; set; }

    /// <summary>
    /// Unique, so inserting a second device with the same address fails.
    /// </summary>
    [Indexed(Unique = true)]
    public string Address { get; set; }

    public string Name { get; set; }

    public string Template { get; set; }
  }

  public class DbSignal
  {
    [PrimaryKey, AutoIncrement]
    public int ID { get; set; }

    [Indexed(Unique = false)]
    public int IDDevice { get; set; }

    public int Address { get; set; }
  }

  public class DbValue
  {
    [Indexed(Unique = false)]
    public int IDSignal { get; set; }

    [Indexed(Unique = false)]
    public DateTime Time { get; set; }

    public float Value { get; set; }
  }
}
