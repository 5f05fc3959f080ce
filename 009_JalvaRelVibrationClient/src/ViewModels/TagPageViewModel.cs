/*
 * Builds the tag parameters offered for a selected sensor. The constructor walks every tag in the
 * node tree. It keeps each tag that passes four filters: the context's capabilities, an
 * availability set, task completion and, for viewers, a key set from GetUniqueTagKeys.
 */
using JalvaRel.Vibration.Data.Api;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace JalvaRel.Vibration.Client.ViewModels
{
    public class TagPageViewModel:BaseViewModel
    {
        public TagPageViewModel(ApiControllerContext context, SensorSelectedEventArgs args)
        {
            Context = context;
            Args = args;

            // Viewers are limited to the keys of the sensor's own parameters. Other users may use
            // any tag key found in the node tree.
            IEnumerable<string> availableKeys;
            if (ApiController.Current.IsViewer)
            {
                availableKeys = Args.Sensor.Parameters.Select(p => p.Key).Distinct().ToArray();
            }
            else
            {
                availableKeys = Args.Node.All()
                    .SelectMany(n => n.Datasources)
                    .SelectMany(s => s.Tags)
                    .Select(i => i.Key)
                    .Distinct().ToArray();
            }

            // This set is computed for every user, but only the viewer check below consults it.
            var scadaKeys = Args.Node.GetUniqueTagKeys(args.Sensor.Parameters.Select(p=>p.Key)).ToArray();

            foreach (var tag in Args.Node.All()
                .SelectMany(n => n.Datasources)
                .SelectMany(s => s.Tags))
            {
                // Items is not deduplicated. A key present in several datasources that passes
                // every check is added once per occurrence.
                if (!context.CapableOf.Contains(tag.Key)) continue;
                if (!availableKeys.Contains(tag.Key)) continue;
                // When TaskStatus is null this check is skipped, so no tag is hidden as completed.
                if (context.TaskStatus != null && context.TaskStatus.IsTaskCompleted(tag.Key, args.Sensor.Id)) continue;
                if (ApiController.Current.IsViewer && !scadaKeys.Contains(tag.Key)) continue;
                Items.Add(new TagPageParameter
                {
                    Key = tag.Key, Name = tag.GetSetting("name")
                });
            }
        }

        public ObservableCollection<TagPageParameter> Items { get; } = new ObservableCollection<TagPageParameter>();

        public ApiControllerContext Context { get; }
        public SensorSelectedEventArgs Args { get; }
    }

    public class TagPageParameter
    {
        public string Key { get; set; }
        public string Name { get; set; }
    }
}
