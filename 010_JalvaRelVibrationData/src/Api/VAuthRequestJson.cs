/*
 * Request body with only the inherited auth field.
 */
using System.Text.Json.Serialization;

namespace JalvaRel.Vibration.Data.Api
{
    public class VAuthRequestJson : VBaseRequestJson
    {        
    }
}
