/*
 * Settable parameters handed to Function73Reader.Execute as its IExecutionContext.
 */
using System;
using JalvaRel.IO.Core;

namespace JalvaRel.IO.F73
{
    public class F73ExecutionCondition : IExecutionContext
    {
        public int ConfigCrc { get; set; }
        /// <summary>
        /// The runtime reader sets this to its last read time, which starts at one minute before
        /// Start.
        /// </summary>
        public DateTime From { get; set; }
        public ReadSignalCase ReadSignalCase { get; set; }
        public uint Command73 { get; set; }
        public byte[] SendData { get; set; }

        public object Tag { get; set; }
    }
}
