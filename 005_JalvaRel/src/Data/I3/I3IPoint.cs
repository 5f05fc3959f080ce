/*
 * Acoustic point contract that adds a writable energy value and a read-only link to its I3Channel.
 */
using System;

namespace JalvaRel.Data.I3 {
    public interface I3IPoint : IAcousticPoint {
		Single Energy { get; set; }
		I3Channel Owner3I { get; }
	}
}
