/*
 * Links a numeric class index to its display name.
 */
using System;

namespace JalvaRel.PdExpert
{
    public class ClassMapping
    {
        public int Class { get; set; }
        public String Name { get; set; }
    }
}
