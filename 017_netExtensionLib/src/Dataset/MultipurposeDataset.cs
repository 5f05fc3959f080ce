using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace netExtensionLib.Dataset
{
    /// <summary>
    /// Layout written by Save: a 2-byte channel count, a 4-byte dictionary length, and the ASCII
    /// key names joined by ';'. Then, per channel, a 2-byte index and a 2-byte parameter count.
    /// Then, per parameter, a type byte, a 2-byte key index, a 1- or 4-byte size, and the data.
    /// Numbers use BitConverter's machine byte order. Channel and parameter counts above 65535 wrap
    /// in the ushort cast.
    /// </summary>
    public class MultipurposeDataset
    {
        /// <summary>
        /// Creates the channel on first use. GetParameter and the getters never create one.
        /// </summary>
        public MultipurposeDatasetChannel GetOrCreate(ushort channelIndex)
        {
            if (!Channels.TryGetValue(channelIndex, out MultipurposeDatasetChannel channel))
            {
                channel = new MultipurposeDatasetChannel(this);
                Channels.Add(channelIndex, channel);
            }
            return channel;
        }

        /// <summary>
        /// Returns null when either the channel or the key is missing.
        /// </summary>
        public MultipurposeDatasetParameter GetParameter(ushort channelIndex, string key)
        {
            if (Channels.TryGetValue(channelIndex, out MultipurposeDatasetChannel channel))
            {
                if (channel.Parameters.TryGetValue(key, out MultipurposeDatasetParameter parameter))
                {
                    return parameter;
                }
            }
            return null;
        }

        public long? GetLong(ushort channelIndex, string key)
        {
            return GetParameter(channelIndex, key)?.GetLong();
        }

        public double? GetDouble(ushort channelIndex, string key)
        {
            return GetParameter(channelIndex, key)?.GetDouble();
        }

        /// <summary>
        /// Only an existing ByteArray parameter has its data replaced. If the key exists with
        /// another type, Dictionary.Add throws ArgumentException.
        /// </summary>
        public void UpdateBytes(ushort channelIndex, string variable, byte[] value)
        {
            var channel = GetOrCreate(channelIndex);
            if (channel.Parameters.TryGetValue(variable, out MultipurposeDatasetParameter targetParam)
                && targetParam.Type == DeviceDataType.ByteArray)
                targetParam.Data = value;
            else
                channel.Parameters.Add(variable, MultipurposeDatasetParameter.CreateByteArray(channel, value));
        }

        /// <summary>
        /// A new parameter is stored as a float, so the value is narrowed to single precision; 0.1
        /// is kept as the nearest float.
        /// </summary>
        public void UpdateDouble(ushort channelIndex, string variable, double value)
        {
            var channel = GetOrCreate(channelIndex);
            if (channel.Parameters.TryGetValue(variable, out MultipurposeDatasetParameter targetParam))
                targetParam.SetDouble(value);
            else
                channel.Parameters.Add(variable, MultipurposeDatasetParameter.CreateFloat(channel, (float)value));
        }

        public Dictionary<ushort, MultipurposeDatasetChannel> Channels { get; } = new Dictionary<ushort, MultipurposeDatasetChannel>();

        /// <summary>
        /// Получить общее кол-во параметров во всех каналах
        /// </summary>
        public int ParameterCount => Channels.Select(c => c.Value).Sum(c => c.Parameters.Count);

        /// <summary>
        /// Создает новый набор данных, состоящий из только тех данных, которых нет в текущем наборе данных,
        /// либо которые отличаются. Таким образом новый набор данных будет меньше данного для текущего.
        /// </summary>
        public MultipurposeDataset CreateDatasetsWithDistinctParameters(MultipurposeDataset dataset)
        {
            // Keeps each parameter of the given dataset that this dataset lacks or holds with
            // different content, so the result carries only the differences.
            var newDataset = new MultipurposeDataset();
            foreach (var chnPair in dataset.Channels) //Перебираем каналы в целевом наборе данных
            {
                // Created up front even if nothing is added to it. Empty channels are dropped
                // later by RemoveEmptyChannels.
                var curChannel = newDataset.GetOrCreate(chnPair.Key);
                foreach (var prmPair in chnPair.Value.Parameters) //Перебираем параметры
                {
                    // A permanent channel in the given dataset copies all of its parameters, even
                    // ones that are unchanged.
                    if (!chnPair.Value.IsPermanent &&
                        Channels.TryGetValue(chnPair.Key, out MultipurposeDatasetChannel sourceChannel) &&
                        sourceChannel.Parameters.TryGetValue(prmPair.Key, out MultipurposeDatasetParameter sourceParam) &&
                        sourceParam.IsSame(prmPair.Value))
                        continue; //Если канал и параметр есть в исходном наборе данных, то пропускаем такой параметр

                    curChannel.Parameters.Add(prmPair.Key, MultipurposeDatasetParameter.CreateFromParameter(curChannel, prmPair.Value));
                }
            }
            newDataset.RemoveEmptyChannels();
            return newDataset;
        }

        /// <summary>
        /// Keys are materialised with ToList first, because removing from a Dictionary while
        /// enumerating it throws.
        /// </summary>
        private void RemoveEmptyChannels()
        {
            //Удаляем все пустые каналы
            foreach (ushort chnIndex in Channels
                .Where(c => c.Value.Parameters.Values.Count == 0)
                .Select(c => c.Key)
                .Distinct()
                .ToList())
                if (Channels.ContainsKey(chnIndex)) Channels.Remove(chnIndex);
        }

        /// <summary>
        /// Сохранение в поток памяти
        /// </summary>
        public byte[] ToByteArray()
        {
            using (var ms = new MemoryStream())
            {
                Save(ms);
                // ToArray copies the whole buffer regardless of the stream position.
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Сохранение в файл
        /// </summary>
        public void Save(string fileName)
        {
            //Открываем файловый поток
            using (var fileStream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                // FileMode.Create truncates an existing file.
                Save(fileStream);
            }
        }

        /// <summary>
        /// Сохранение в поток
        /// </summary>
        public void Save(Stream stream)
        {
            //Записывем кол-во описателей каналов
            stream.Write(BitConverter.GetBytes((ushort)Channels.Count), 0, 2);

            //Создаем таблицу соответствия имен параметров числовым индексам
            var keyToInt = new Dictionary<string, ushort>();
            // Indexes follow first-seen order across all channels, and a shared key gets one
            // index. Example: channels {NAME, v} and {v} give NAME=0, v=1 and the string "NAME;v".
            ushort keyIndex = 0;
            foreach (var key in Channels.Values.SelectMany(c => c.Parameters.Keys))
            {
                // Keys must not contain ';', since Parse splits the dictionary on it.
                if (string.IsNullOrEmpty(key)) throw new Exception("Parameter key cant be NULL!");
                if (!keyToInt.ContainsKey(key))
                    keyToInt.Add(key, keyIndex++);
            }

            //Формируем строку словаря
            string dictStr = string.Join(";",
                keyToInt
                .OrderBy(i => i.Value)
                .Select(i => i.Key));

            //Записывем кол-во символов в строке, а затем и саму строку
            stream.Write(BitConverter.GetBytes(dictStr.Length), 0, 4);
            // ASCII is one byte per character, so dictStr.Length equals the byte count written.
            // Non-ASCII characters become '?'.
            var dictStrBytes = Encoding.ASCII.GetBytes(dictStr);
            stream.Write(dictStrBytes, 0, dictStrBytes.Length);

            foreach (var channelPair in Channels)
            {
                //Записывем индекс данного канала
                stream.Write(BitConverter.GetBytes(channelPair.Key), 0, 2);

                //Записывем кол-во параметров
                stream.Write(BitConverter.GetBytes((ushort)(channelPair.Value.Parameters.Count)), 0, 2);

                foreach (var prmPair in channelPair.Value.Parameters)
                {
                    //Записываем тип параметра как байт
                    stream.WriteByte((byte)prmPair.Value.Type);
                    //Записываем индекс ключа параметра в таблице соответствий
                    stream.Write(BitConverter.GetBytes(keyToInt[prmPair.Key]), 0, 2);
                    //Записываем размер параметра в байтах как 1 или 4 байта
                    if (prmPair.Value.IsOneByteDataSize) stream.WriteByte((byte)prmPair.Value.Data.Length);
                    else stream.Write(BitConverter.GetBytes(prmPair.Value.Data.Length), 0, 4);
                    //Записывем сами байты данных
                    stream.Write(prmPair.Value.Data, 0, prmPair.Value.Data.Length);
                }
            }
        }

        /// <summary>
        /// Десериализация данных из потока
        /// </summary>
        public static MultipurposeDataset Parse(Stream stream)
        {
            // The stream must be seekable. Reading always restarts at position 0, and Length
            // bounds the sizes read.
            var dataset = new MultipurposeDataset();
            //Устанавливаем каретку потока в начальную позицию
            if (stream.Position != 0) stream.Position = 0;

            // One buffer is reused for 2- and 4-byte reads. Stale upper bytes are harmless,
            // because ToUInt16 and ToInt32 read only their own width.
            byte[] int16Buffer = new byte[8]; //Буфер размера 8 байт
            stream.Read(int16Buffer, 0, 2); //Считываем 2 байта, (кол-во описателей)
            ushort channelsCount = BitConverter.ToUInt16(int16Buffer, 0); //Вытягиваем 16-битное(2 байта) целочисленное
            stream.Read(int16Buffer, 0, 4); //Считываем 4 байта (длина словаря в байтах)
            int dictStrLenByByte = BitConverter.ToInt32(int16Buffer, 0); //Вытягиваем в 32-битное(4 байта) целочисленное

            //Считываем таблицу соответствия имен параметров числовым индексам
            Dictionary<ushort, string> indexToKey = new Dictionary<ushort, string>();
            // Rejected before allocation, so a corrupt length cannot allocate beyond the data.
            if (dictStrLenByByte < 0 || dictStrLenByByte > stream.Length - stream.Position)
                throw new InvalidDataException("Dictionary length exceeds data size!");
            byte[] dictStrBuffer = new byte[dictStrLenByByte];
            stream.Read(dictStrBuffer, 0, dictStrLenByByte);
            var dictPairs = Encoding.ASCII.GetString(dictStrBuffer).Split(';');
            var newArr = dictPairs;
            // An index is the position in the split list. Empty entries are skipped but still use
            // up an index, matching Save's numbering. An empty string yields no keys.
            for (ushort i = 0; i < newArr.Length; i++)
            {
                if (string.IsNullOrEmpty(newArr[i])) continue;
                indexToKey.Add(i, newArr[i]);
            }

            //Считываем каждый фрагмент (channelsCount раз)
            for (int i = 0; i < channelsCount; i++)
            {
                stream.Read(int16Buffer, 0, 2); //Считываем 2 байта, (индекс данного фрагмента)
                ushort chnIndex = BitConverter.ToUInt16(int16Buffer, 0);

                // Repeated channel indexes merge into one channel.
                var curChannel = dataset.GetOrCreate(chnIndex);

                stream.Read(int16Buffer, 0, 2); //Считываем 2 байта, (кол-во параметров в данном фрагменте)
                ushort prmCount = BitConverter.ToUInt16(int16Buffer, 0);

                //Считываем каждый параметр (prmCount раз)
                for (int p = 0; p < prmCount; p++)
                {
                    //Считываем тип параметра как байт
                    DeviceDataType type = (DeviceDataType)(byte)stream.ReadByte();

                    //Считываем индекс ключа параметра в таблице соответствий как 2 байта
                    stream.Read(int16Buffer, 0, 2);
                    ushort prmKeyIndex = BitConverter.ToUInt16(int16Buffer, 0);

                    // An unknown key index ends this channel's loop without reading that
                    // parameter's size or data.
                    if (!indexToKey.ContainsKey(prmKeyIndex)) break; //Если нет записи об ключе параметра по данному индексу - останавливаем итерацию
                    string prmKey = indexToKey[prmKeyIndex];
                    //Считываем размер параметра в байтах
                    int prmSizeByte = 0;
                    //Размер байтовых полей может быть либо 1 либо 4 байта
                    if (MultipurposeDatasetParameter.IsOneByteSize(type)) prmSizeByte = stream.ReadByte();
                    else
                    {
                        stream.Read(int16Buffer, 0, 4);
                        prmSizeByte = BitConverter.ToInt32(int16Buffer, 0);
                    }
                    // A one-byte size read at end of stream returns -1, and a negative 4-byte size
                    // also skips the parameter without reading data.
                    if (prmSizeByte < 0) continue;
                    // Checked before allocating the data array.
                    if (prmSizeByte > stream.Length - stream.Position)
                        throw new InvalidDataException("Parameter size exceeds data size!");

                    //Создаем экземпляр в памяти для хранения параметра с данными и типом
                    var prmInstance = new MultipurposeDatasetParameter(curChannel)
                    {
                        Data = new byte[prmSizeByte],
                        Type = type
                    };

                    stream.Read(prmInstance.Data, 0, prmInstance.Data.Length);
                    // Within a channel the first parameter with a key wins.
                    if (!curChannel.Parameters.ContainsKey(prmKey)) curChannel.Parameters.Add(prmKey, prmInstance);

                }
            }
            return dataset;
        }

        /// <summary>
        /// Десериализация данных из байтового массива
        /// </summary>
        public static MultipurposeDataset Parse(byte[] data)
        {
            using (var ms = new MemoryStream(data))
            {
                return MultipurposeDataset.Parse(ms);
            }
        }

        /// <summary>
        /// Десериализация данных из файла
        /// </summary>
        public static MultipurposeDataset Parse(string fileName)
        {
            using (var fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                return MultipurposeDataset.Parse(fileStream);
        }

        /// <summary>
        /// Десериализация данных из потока сжатых Deflate методом, без Header и CRC
        /// </summary>
        public static MultipurposeDataset ParseCompressed(Stream stream)
        {
            return MultipurposeDataset.Parse(DecompressDeflateStream(stream));
        }

        /// <summary>
        /// Десериализация данных из файла с данными сжатыми Deflate методом, без Header и CRC
        /// </summary>
        public static MultipurposeDataset ParseCompressed(string fileName)
        {
            //Открываем файловый поток
            using (var fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                return ParseCompressed(fileStream);
        }

        /// <summary>
        /// Десериализация данных из массива байтов сжатых Deflate методом, без Header и CRC
        /// </summary>
        public static MultipurposeDataset ParseCompressed(byte[] data)
        {
            using (var ms = new MemoryStream(data))
            {
                return MultipurposeDataset.ParseCompressed(ms);
            }
        }

        /// <summary>
        /// Распаковка данных из потока, сжатых Deflate методом, без Header и CRC
        /// </summary>
        public static byte[] DecompressDeflateStream(Stream inpustStream)
        {
            using (var outputStream = new MemoryStream())
            {
                // Skips the two-byte zlib header (CMF, FLG) so that DeflateStream sees raw deflate
                // data. The Adler-32 trailer is not read. The stream must be seekable.
                inpustStream.Seek(2, SeekOrigin.Begin);
                // Disposing the DeflateStream also closes the input stream.
                using (DeflateStream dstream = new DeflateStream(inpustStream, CompressionMode.Decompress))
                {
                    dstream.CopyTo(outputStream);
                }
                return outputStream.ToArray();
            }
        }

        /// <summary>
        /// Клонирование
        /// </summary>
        public MultipurposeDataset Clone() => MultipurposeDataset.Parse(ToByteArray());

        public override string ToString() => $"Channel count = {Channels.Count}";
    }

}
