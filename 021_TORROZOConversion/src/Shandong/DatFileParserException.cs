/*
 * Plain exception that carries only a message string.
 */
using System;

namespace TORROZO.Conversion.Shandong
{
    public class DatFileParserException:Exception
    {
        public DatFileParserException(string message):base(message)
        {

        }
    }
}
