/*
 * Contracts for a settable abort flag and for a titled group of ClassInfo items that carries a
 * type, a mutable parameter and arguments.
 */
using System.Collections.Generic;
using JalvaRel.PdExpert;

namespace Classification
{
    public interface IAbortable
    {
        bool IsAborted { get; set; }
    }

    public interface IClassInfoGroup
    {
        int Type { get; }

        int Parameter { get; set; }

        List<ClassInfo> Classes { get; }

        string Args { get; }

        string Title { get; }
    }
}
