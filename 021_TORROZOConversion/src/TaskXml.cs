using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace TORROZO.Conversion
{
    /// <summary>
    /// A node of a task tree (main task, substation, equipment, point) as exchanged with the task
    /// providers: &lt;tasks&gt; holding nested &lt;task&gt; elements whose attributes are the
    /// properties below (unset ones are left out; Type is written as its number).
    /// </summary>
    public class TaskXml
    {
        public TaskProviderXml Provider { get; set; }
        private TaskXmlGroup _group;

        /// <summary>
        /// The level of the node. Zhejiang's task files name the task, substation and equipment
        /// levels A, M and O, so a Zhejiang node gives those names for them.
        /// </summary>
        public TaskXmlGroup Group
        {
            get => Provider == TaskProviderXml.Zhejiang && _group < TaskXmlGroup.Point ? TaskXmlGroup.A + (byte)_group : _group;
            set => _group = value;
        }
        public TaskXmlType Type { get; set; }
        public string Id { get; set; }
        public string Name { get; set; }
        public string City { get; set; }
        public string Model { get; set; }
        public string Part { get; set; }
        public string Dydj { get; set; }
        public string Filename { get; set; }
        public string Bgfilename { get; set; }
        public string FileCount { get; set; }
        public string FileType { get; set; }
        public int? SN { get; set; }
        public int? DiagnoseRet { get; set; }
        public double Reading { get; set; } = double.NaN;
        public double ReadingNoise { get; set; } = double.NaN;
        public List<TaskXml> Children { get; } = new List<TaskXml>();

        /// <summary>
        /// This node and all below it, depth first, that match the predicate.
        /// </summary>
        public IEnumerable<TaskXml> GetAll(Func<TaskXml, bool> predicate)
        {
            if (predicate(this))
                yield return this;
            foreach (var child in Children)
                foreach (var item in child.GetAll(predicate))
                    yield return item;
        }

        public static List<TaskXml> Parse(string xml, TaskProviderXml provider)
        {
            return XDocument.Parse(xml).Root.Elements("task").Select(e => FromElement(e, provider)).ToList();
        }

        public static XDocument Save(List<TaskXml> tasks)
        {
            return new XDocument(new XElement("tasks", tasks.Select(ToElement)));
        }

        private static TaskXml FromElement(XElement e, TaskProviderXml provider)
        {
            string Get(string name) => (string)e.Attribute(name);
            int? GetInt(string name) => Get(name) == null ? (int?)null : int.Parse(Get(name), CultureInfo.InvariantCulture);
            double GetDouble(string name) => Get(name) == null ? double.NaN : double.Parse(Get(name), CultureInfo.InvariantCulture);

            var task = new TaskXml
            {
                Provider = provider,
                Group = (TaskXmlGroup)Enum.Parse(typeof(TaskXmlGroup), Get("group")),
                Type = (TaskXmlType)(byte)(GetInt("type") ?? 0),
                Id = Get("id"),
                Name = Get("name"),
                City = Get("city"),
                Model = Get("model"),
                Part = Get("part"),
                Dydj = Get("dydj"),
                Filename = Get("filename"),
                Bgfilename = Get("bgfilename"),
                FileCount = Get("filecount"),
                FileType = Get("filetype"),
                SN = GetInt("sn"),
                DiagnoseRet = GetInt("diagnoseret"),
                Reading = GetDouble("reading"),
                ReadingNoise = GetDouble("readingnoise")
            };
            task.Children.AddRange(e.Elements("task").Select(c => FromElement(c, provider)));
            return task;
        }

        private static XElement ToElement(TaskXml task)
        {
            var e = new XElement("task",
                new XAttribute("group", task.Group),
                new XAttribute("type", ((byte)task.Type).ToString(CultureInfo.InvariantCulture)));
            void Set(string name, object value)
            {
                if (value == null || value is double d && double.IsNaN(d))
                    return;
                e.Add(new XAttribute(name, Convert.ToString(value, CultureInfo.InvariantCulture)));
            }

            Set("id", task.Id);
            Set("name", task.Name);
            Set("city", task.City);
            Set("model", task.Model);
            Set("part", task.Part);
            Set("dydj", task.Dydj);
            Set("filename", task.Filename);
            Set("bgfilename", task.Bgfilename);
            Set("filecount", task.FileCount);
            Set("filetype", task.FileType);
            Set("sn", task.SN);
            Set("diagnoseret", task.DiagnoseRet);
            Set("reading", task.Reading);
            Set("readingnoise", task.ReadingNoise);
            e.Add(task.Children.Select(ToElement));
            return e;
        }
    }
}
