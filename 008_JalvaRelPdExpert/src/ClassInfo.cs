using System;
using System.Collections.Generic;

namespace JalvaRel.PdExpert
{
    /// <summary>
    /// Описание образца (цикла испытаний)
    /// </summary>
    public class ClassInfoList
    {
        public List<ClassInfo> Classes { get; set; } = new List<ClassInfo>();
    }

    /// <summary>
    /// Описание образца (цикла испытаний)
    /// </summary>
    public class ClassInfo
    {
        /// <summary>
        /// Тип источника ЧР
        /// </summary>
        public string CalculatedClass { get; set; }

        public string ClassName { get; set; }

        /// <summary>
        /// параметры
        /// </summary>
        public double[] Features { get; set; }

        /// <summary>
        /// тип цикла
        /// 0= обучающий, 1=тестовый
        /// </summary>
        public int Type { get; set; } = 0;

        /// <summary>
        /// Shallow copy. Features is the same array, so editing its elements also changes the
        /// original.
        /// </summary>
        public ClassInfo Clone()
        {
            return new ClassInfo() {
                CalculatedClass = this.CalculatedClass,
                ClassName = this.ClassName,
                Features = this.Features,
                Type = this.Type
            };
        }
    }
}
