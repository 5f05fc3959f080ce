/*
 * Shows a device's diagnostic record as one formatted block of text. The page creates a view model
 * from the device and a received byte array. The view model turns the bytes into a
 * T_FDM_DiagInfoToBt and appends coloured spans to a FormattedString for four sections: rotor
 * bars, air-gap eccentricity, stator winding and bearings. Each section is a bold blue heading,
 * then a black body of numeric values and a condition line whose wording comes from one of the ST
 * overloads. All spans are built once, in the constructor.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using JalvaRel.Data;

namespace JalvaRel.BLE.Gui
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FDMInfoPage : ContentPage
    {
        public FDMInfoPage(BleDevice device, byte[] data)
        {
            InitializeComponent();
            // One instance serves as the binding context and is also exposed as ViewModel, so XAML
            // bindings and code work with the same object.
            BindingContext = ViewModel = new FDMInfoPageViewModel(device, data);
        }

        public FDMInfoPageViewModel ViewModel { get; }
    }

    public class FDMInfoPageViewModel : ViewModels.BaseViewModel
    {
        /// <summary>
        /// Get-only, so bindings see a single FormattedString whose Spans are filled in by the
        /// constructor.
        /// </summary>
        public FormattedString Text { get; } = new FormattedString();

        public FDMInfoPageViewModel(BleDevice device, byte[] data)
        {
            Device = device;
            // Deserialization must happen before any span is added, since every section reads
            // fields of Info.
            Info = data.Deserialize<T_FDM_DiagInfoToBt>();

            // For a heading, the size and attributes passed here override Add's 12-point plain
            // defaults. Body spans keep those defaults.
            Add("Диагностика стержней ротора\n", color: Color.Blue, attrs: FontAttributes.Bold, size: 14);
            // Each value is shown with two decimals, so 49.876 becomes 49.88. The trailing newline
            // puts the condition line on its own row.
            var t = string.Format
                (
                    "Левая гармоника, Гц: {0:0.00}\n" +
                    "Правая гармоника, Гц: {1:0.00}\n" +
                    "Разница амплитуд в Дб, главной гармоники и максимальной из найденных: {2:0.00}\n",
                    Info.RotorBarInfo.LeftHz,
                    Info.RotorBarInfo.RightHz,
                    Info.RotorBarInfo.AmplDif
                );
            // Only the condition label goes through Translate; the rest of the text is fixed. The
            // ST overload is chosen by the field's type. A null from ST adds nothing to the
            // concatenated string.
            Add(t + Translate.Get("Condition") + ": " + ST(Info.RotorBarInfo.ECSDiagResults) + "\n", Color.Black);

            Add("Эксцентриситет воздушного зазора\n", color: Color.Blue, attrs: FontAttributes.Bold, size: 14);
            t = string.Format
                (
                    "Левая гармоника, Гц: {0:0.00}\n" +
                    "Правая гармоника, Гц: {1:0.00}\n",
                    Info.ECTRInfo.LFexc,
                    Info.ECTRInfo.RFexc
                );
            Add(t + Translate.Get("Condition") + ": " + ST(Info.ECTRInfo.AirGapDiagresult) + "\n", Color.Black);

            Add("Замыкания в обмотке статора\n", color: Color.Blue, attrs: FontAttributes.Bold, size: 14);
            t = string.Format
                (
                    "Найденная левая характерная гармоника 1, Гц: {0:0.00}\n" +
                    "Найденная правая характерная гармоника 1, Гц: {1:0.00}\n" +
                    "Найденная левая характерная гармоника 2, Гц: {2:0.00}\n" +
                    "Найденная правая характерная гармоника 2, Гц: {3:0.00}\n" +
                    "Найденная левая характерная гармоника 3, Гц: {4:0.00}\n" +
                    "Найденная правая характерная гармоника 3, Гц: {5:0.00}\n",
                    Info.StatorInfo.LharmHz1,
                    Info.StatorInfo.RharmHz1,
                    Info.StatorInfo.LharmHz2,
                    Info.StatorInfo.RharmHz2,
                    Info.StatorInfo.LharmHz3,
                    Info.StatorInfo.RharmHz3
                );
            Add(t + Translate.Get("Condition") + ": " + ST(Info.StatorInfo.StatorDiagResult) + "\n", Color.Black);

            Add("Дефект в подшипниках\n", color: Color.Blue, attrs: FontAttributes.Bold, size: 14);
            t = string.Format
                (
                    "Частота дефекта внутренней дорожки по ГОСТ, подшипник 1: {0:0.00}\n" +
                    "Частота дефекта внешней дорожки по ГОСТ, подшипник 1: {1:0.00}\n" +
                    "Частота найденной гармоники для внутренней дорожки, подшипник 1: {2:0.00}\n" +
                    "Частота найденной гармоники для внешей дорожки, подшипник 1: {3:0.00}\n" +
                    "Частота дефекта внутренней дорожки по ГОСТ, подшипник 2: {4:0.00}\n" +
                    "Частота дефекта внешней дорожки по ГОСТ, подшипник 2: {5:0.00}\n" +
                    "Частота найденной гармоники для внутренней дорожки, подшипник 2: {6:0.00}\n" +
                    "Частота найденной гармоники для внешей дорожки, подшипник 2: {7:0.00}\n",
                    Info.BearingInfo.Fint_1,
                    Info.BearingInfo.Fout_1,
                    Info.BearingInfo.Freqi_1,
                    Info.BearingInfo.Freqo_1,
                    Info.BearingInfo.Fint_2,
                    Info.BearingInfo.Fout_2,
                    Info.BearingInfo.Freqi_2,
                    Info.BearingInfo.Freqo_2
                );
            // The last section has no trailing newline, since nothing follows it.
            Add(t + Translate.Get("Condition") + ": " + ST(Info.BearingInfo.BearingDiagResult), Color.Black);
        }

        /// <summary>
        /// Each ST overload maps one status enum to a fixed display phrase. A value with no
        /// matching case falls through to null.
        /// </summary>
        private static string ST(T_ECS_Bearing v)
        {
            switch (v)
            {
                case T_ECS_Bearing.ECS_Bear_NONE: return "Нет";
                case T_ECS_Bearing.ECS_Bear_Good: return "Хорошее состояние";
                case T_ECS_Bearing.ECS_Bear_Moderate: return "Удовлетворительное состоняние";
                case T_ECS_Bearing.ECS_Bear_Bad: return "Плохое состояние";
                case T_ECS_Bearing.ECS_Bear_NoFreq: return "Нет частоты 50/60 Гц";
                case T_ECS_Bearing.ECS_Bear_Undef: return "Неопределенное состояние";
            }
            return null;
        }

        /// <summary>
        /// Unlike the bearing scale, this overload and the next have no moderate grade.
        /// </summary>
        private static string ST(T_ECS_CWSC v)
        {
            switch (v)
            {
                case T_ECS_CWSC.ECS_CWSC_NONE: return "Нет";
                case T_ECS_CWSC.ECS_CWSC_Good: return "Хорошее состояние";
                case T_ECS_CWSC.ECS_CWSC_Bad: return "Плохое состояние";
                case T_ECS_CWSC.ECS_CWSC_NoFreq: return "Нет частоты 50/60 Гц";
                case T_ECS_CWSC.ECS_CWSC_Undef: return "Неопределенное состояние";
            }
            return null;
        }

        private static string ST(T_ECS_ECTR v)
        {
            switch (v)
            {
                case T_ECS_ECTR.ECS_ECTR_NONE: return "Нет";
                case T_ECS_ECTR.ECS_ECTR_Good: return "Хорошее состояние";
                case T_ECS_ECTR.ECS_ECTR_Bad: return "Плохое состояние";
                case T_ECS_ECTR.ECS_ECTR_NoFreq: return "Нет частоты 50/60 Гц";
                case T_ECS_ECTR.ECS_ECTR_Undef: return "Неопределенное состояние";
            }
            return null;
        }

        /// <summary>
        /// This overload has the widest scale: from excellent condition, through several stages of
        /// cracked or broken bars, to a missing mains frequency.
        /// </summary>
        private static string ST(T_ECSDiagResults v)
        {
            switch (v)
            {
                case T_ECSDiagResults.ECSDiagRes_NONE: return "Нет";
                case T_ECSDiagResults.ECSDiagRes_Excellent: return "Отличное состояние";
                case T_ECSDiagResults.ECSDiagRes_Good: return "Хорошее состояние";
                case T_ECSDiagResults.ECSDiagRes_Moderate: return "Среднее (удовлетворительное) состояние";
                case T_ECSDiagResults.ECSDiagRes_RBC: return "Трещина стержня";
                case T_ECSDiagResults.ECSDiagRes_TRBC: return "Два или более cтержня треснули или сломаны";
                case T_ECSDiagResults.ECSDiagRes_MRBC: return "Множество сломанных или треснувших стержней";
                case T_ECSDiagResults.ECSDiagRes_MRBCIR: return "Множество сломанных стержней ротора, немедленная замена";
                case T_ECSDiagResults.ECSDiagRes_NoFreq: return "Нет частоты 50/60 Гц";
            }
            return null;
        }

        /// <summary>
        /// Spans are appended in call order, which is the order they appear on screen.
        /// </summary>
        private void Add(string text, Color color, FontAttributes attrs = FontAttributes.None, int size = 12)
        {
            Text.Spans.Add(new Span() { FontSize = size, Text = text, TextColor = color, FontAttributes = attrs });
        }

        /// <summary>
        /// Set once, in the constructor, from the received bytes.
        /// </summary>
        public T_FDM_DiagInfoToBt Info { get; }

        /// <summary>
        /// Stored for bindings or callers; the constructor itself only saves it.
        /// </summary>
        public BleDevice Device { get; }
    }
}
