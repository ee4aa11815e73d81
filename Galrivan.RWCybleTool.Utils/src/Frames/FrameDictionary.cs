/*
 * Keeps the latest frame for each frame key, drops acknowledgement frames, and answers lookups by
 * key or for the newest frame of a given kind by timestamp. Instances come only from Create, since
 * the constructor is private, and Add and Clear are the only ways its single inner dictionary
 * changes.
 */
using System.Collections.Generic;
using System.Linq;

namespace Galrivan.RWCybleTool.Utils.Frames
{
    class FrameDictionary : IFrameDictionary
    {
        private readonly Dictionary<IFrameKey, IFrame> frames;

        public IEnumerable<IFrame> Values
        {
            get { return this.frames.Values; }
        }

        private FrameDictionary()
        {
            this.frames = new Dictionary<IFrameKey, IFrame>();
        }

        public static FrameDictionary Create()
        {
            return new FrameDictionary();
        }

        public void Clear()
        {
            this.frames.Clear();
        }

        public bool ContainsKey(IFrameKey key)
        {
            return this.frames.ContainsKey(key);
        }

        /// <summary>
        /// Returns null rather than throwing when the key is absent.
        /// </summary>
        public IFrame Frame(IFrameKey key)
        {
            if (this.ContainsKey(key))
            {
                return this.frames[key];
            }

            return null;
        }

        public IFrame Last(FrameManager.Frame type)
        {
            // Dernière trame
            if (FrameManager.Frame.Last == type)
            {
                if (this.frames.Count == 0)
                {
                    return null;
                }

                // OrderBy is stable, so among frames sharing the newest TimeStamp the one the
                // dictionary enumerates last is returned.
                return this.frames
                    .OrderBy(arg => arg.Value.TimeStamp)
                    .Last()
                    .Value;
            }

            IEnumerable<KeyValuePair<IFrameKey, IFrame>> lastFrame = this.frames.Where(arg => arg.Value.FrameKey.Frame == type);
            if (!lastFrame.Any())
            {
                return null;
            }

            return lastFrame.OrderBy(arg => arg.Value.TimeStamp)
                .Last()
                .Value;
        }

        public void Add(IFrame frame)
        {
            // Acknowledgement frames are never stored, so neither Frame nor Last can return one.
            if (FrameManager.Frame.Ack == frame.FrameKey.Frame)
            {
                return;
            }

            // A frame whose key is already present replaces the stored one, so the most recent Add
            // wins.
            if (this.ContainsKey(frame.FrameKey))
            {
                this.frames[frame.FrameKey] = frame;
            }
            else
            {
                this.frames.Add(frame.FrameKey, frame);
            }
        }
    }
}
