/*
 * Turns a fixed set of value lists, given once at construction, into a poll result. Each list
 * becomes one time-stamped ProviderData with a single channel 0. That channel gets one item for
 * each value whose tag id the polled device knows. Values arrive as base64 text and are decoded to
 * bytes, and their numeric type is cast to ProviderDataType. PollAsync runs the synchronous Poll
 * on the thread pool, and Enumerate exposes just this instance. The stored lists are never
 * cleared, so each poll rebuilds items from the same values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace JalvaRel.Vibration.Data
{
        public class ApiInputDataProvider : IDataProvider
        {
                public JalvaRel.Vibration.Data.Api.VValueList[] Request { get; }
                public DataProviderProcessingType ProcessingMode { get => DataProviderProcessingType.FullParallel; }

                public string Id => "api-data-source";

                public string Name => "api-data-source";

                public ApiInputDataProvider(IEnumerable<JalvaRel.Vibration.Data.Api.VValueList> values)
                {
                        // ToArray enumerates the incoming sequence once here, so a lazy source is
                        // not re-run on every poll.
                        Request = values.ToArray();
                }

                public void Dispose()
                {
                }

                private DataProviderResult Poll(DataProviderContext context)
                {
                        var result = new DataProviderResult(context);
                        // Lists are emitted in ascending Time order. OrderBy is stable, so lists
                        // with equal times keep their input order.
                        foreach(var t in Request.OrderBy(s => s.Time))
                        {
                                var data = new ProviderData() { Time = t.Time };
                                var chanel = new ProviderDataChannel(data)
                                {
                                        Channel = 0
                                };
                                data.Channels.Add(chanel);

                                foreach (var i in t.Values)
                                {
                                        // A value whose TagId is not found on any channel of the
                                        // device is dropped silently. A found tag becomes the
                                        // item's Parent.
                                        if(context.Device.FindTag(i.TagId, out DataServerTag tag))
                                        {
                                                // Convert.FromBase64String throws FormatException on
                                                // text that is not valid base64. That aborts the
                                                // whole poll, not just this item.
                                                var item = new ProviderDataItem(chanel)
                                                {
                                                        Data = Convert.FromBase64String(i.Value),
                                                        Type = (ProviderDataType)((short)i.Type),
                                                        Parent = tag
                                                };

                                                // A negative PositionId leaves SensorId null. For
                                                // example, PositionId 3 gives SensorId 3, while -1
                                                // gives no sensor.
                                                if (i.PositionId >= 0)
                                                        item.SensorId = (ushort)i.PositionId;

                                                chanel.Items.Add(item);
                                        }
                                }

                                result.Data.Add(data);
                        }

                        return result;
                }
                public async Task<DataProviderResult> PollAsync(DataProviderContext context)
                {
                        // The work is pushed to the thread pool so the caller's thread does not
                        // block while items are built.
                        return await Task.Run(() => Poll(context));
                }
                public IEnumerable<IDataProvider> Enumerate()
                {
                        yield return this;
                }
                
        }
}
