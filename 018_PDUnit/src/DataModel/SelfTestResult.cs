using System.Collections.Generic;

namespace PDUnit.DataModel
{
    /// <summary>
    /// Outcome of a device self-test: the versions the tested engines reported (empty when only
    /// the link was checked).
    /// </summary>
    public class SelfTestResult
    {
        public List<VersionInfo> Versions { get; } = new List<VersionInfo>();
    }
}
