using System;
using System.Linq;
using System.Xml.Serialization;

namespace PDUnit.Communication
{
    public class BleAddress
    {
        public BleAddress() { }

        public BleAddress(byte[] data)
        {
            Data = data;
        }

        /// <summary>
        /// Конвертация данных в текст
        /// </summary>
        /// <param name="separator">Сепаратор байтов</param>
        /// <returns></returns>
        public string ToString(string separator)
        {          
            if (this.Data == null) return string.Empty;           
            return string.Join(separator, this.Data.Select(i => i.ToString("X2")));    
        }


        /// <summary>
        /// Вводимый текст формата 00-11-22-33-44-55
        /// </summary>
        public string Address
        {
            get { return ToString("-"); }
            set
            {  
                // Null or empty input leaves Data unchanged, so the previous address survives.
                if (string.IsNullOrEmpty(value)) return;

                // A bad hex pair is swallowed by the empty catch and leaves Data as it was.
                try
                {
                    var sdata = value.Trim().Split('-');
                    // Anything other than six dash-separated parts is ignored without changing
                    // Data.
                    if (sdata.Length == 6)
                    {
                        var bytes = new byte[6];
                        for (int i = 0; i < sdata.Length; i++)
                        {
                            bytes[i] = Convert.ToByte(sdata[i], 16);
                        }
                        this.Data = bytes;
                    }
                }
                catch{ }
            }
        }
       
        /// <summary>
        /// Парсинг МАС на любых сепараторах Сепаратор не может цифрой и буквой (a b c d e f)
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static BleAddress Parse(string text, char separator)
        { 
            var res = new BleAddress();     
            var data = text.Trim().Split(separator);
            // With any other part count the result keeps Data null, so ToString gives an empty
            // string. Unlike Address, bad hex here throws from Convert.ToByte.
            if (data.Length == 6)
            {
                res.Data = new byte[6];
                for (int i = 0; i < data.Length; i++)
                {
                    res.Data[i] = Convert.ToByte(data[i], 16);
                }
            }    
            return res;
        }

        public bool IsEqyals(BleAddress other)
        {
            if (other == null) return false;
            // Two addresses that both lack Data are reported as unequal.
            if (other.Data == null || this.Data == null) return false;
            return Enumerable.SequenceEqual(this.Data, other.Data);
        }

        /// <summary>
        /// Only the Address text is serialized to XML; Data is rebuilt from it on load.
        /// </summary>
        [XmlIgnore]
        public byte[] Data { get; set; }

        public override string ToString()
        {
            return Address;
        }
    }
}
