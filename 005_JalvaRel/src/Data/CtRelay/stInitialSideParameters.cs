using System;
using System.Runtime.InteropServices;

namespace JalvaRel.Data.CtRelay
{
  /// <summary>
  /// Fields are laid out in declaration order with 4-byte packing, so reordering, resizing or
  /// removing any field shifts every later offset. The record is 72 bytes.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
  public struct stInitialSideParameters
  {
    public short ChPhaseShift;                              //Сдвиг фаз по обмотке
    /// <summary>
    /// Each ByValArray must hold exactly SizeConst elements when marshalled to native memory. Here
    /// that is 3 values, one per phase.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
    public UInt16[] PhaseAmplitude;                         //Амплитуда сигнала канала
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
    public UInt16[] SourceAmplitude;                        //Амплитуда калибровочного сигнала
    /// <summary>
    /// This byte sits at offset 14. One padding byte follows it, so GammaAmplitude starts at offset
    /// 16.
    /// </summary>
    public Byte Temperature;                                //Температура верхних слоев масла, измеренная в данный сеанс измерения
    public UInt16 GammaAmplitude;                           //Амплитуда тангенса угла диэлектрических потерь
    public UInt16 GammaPhase;                               //Сдвиг фаз
    /// <summary>
    /// The private bytes still occupy offsets 20 to 23 and must stay in place even though they are
    /// not exposed.
    /// </summary>
    private byte KT;                                        //Коэффициент преобразования
    private byte KTPhase;                                   //Фаза для расчета коэффициента преобразования
    private byte DefectCode;                                //Код обнаруженного дефекта
    private byte KTSaved;                                   //Сохраненный коэфф. - для анализа
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
    public UInt16[] SignalPhase;                            //Фаза сигнала в точке подключения
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
    public UInt16[] SourcePhase;                            //Фаза калибровочного сигнала
    public UInt16 RPN;                                      //Амплитуда напряжения частичных разрядов округленная до десятков Вольт
    public UInt16 Current;
    /// <summary>
    /// The reserve fills offsets 40 to 71. Any new field must take its bytes from here to keep the
    /// total size at 72.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
    public Byte[] Reserved;
  }
}
