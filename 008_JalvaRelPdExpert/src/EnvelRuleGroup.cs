using JalvaRel.Data;
using System;
using System.Collections.ObjectModel;

namespace JalvaRel.PdExpert
{
    /// <summary>
    /// How an envelope rule is checked: Range uses the Range bounds, More uses the Diff value.
    /// </summary>
    public enum EnvelRuleType
    {
        Range,
        More
    }
    public class EnvelRule
    {
        public EnvelRuleType Type { get; set; }
        public string Parameter { get; set; }
        public EnvelRange Range { get; set; }
        public EnvelAbsDiff Diff { get; set; }
    }
    /// <summary>
    /// A named, ordered set of envelope rules, tied to one equipment type or to every type.
    /// </summary>
    public class EnvelRuleGroup
    {
        public ObservableCollection<EnvelRule> Rules { get; set; } = new ObservableCollection<EnvelRule>();
        public GeneralEquipmentType Equipment { get; set; } = GeneralEquipmentType.Any;
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int Order { get; set; }
        public int State { get; set; }
        public int? BasedOn { get; set; }
        /// <summary>
        /// Возвращает отображаемое в списке значение для данного объекта.
        /// </summary>
        /// <returns>Данный экземпляр отображается как строка.</returns>
        public override string ToString()
        {
            // Shown in lists as "Id: Name", e.g. "7: Transformers".
            return string.Format("{0}: {1}", Id, Name);
        }

        /// <summary>
        /// Указывает, что эту группу правил можно применить к оборудованию указанного типа
        /// </summary>
        /// <param name="type">Тип оборудования</param>
        /// <returns>True, если эту группу правил можно применить к оборудованию указанного типа; иначе - False</returns>
        public bool CanBeApplied(GeneralEquipmentType type)
        {
            // A group whose Equipment is Any is generic and applies to every type, including
            // Any.
            return Equipment == GeneralEquipmentType.Any || type == Equipment;
        }
    }
}
