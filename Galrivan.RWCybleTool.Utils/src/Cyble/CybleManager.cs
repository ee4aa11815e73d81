/*
 * Keeps a process-wide registry of devices keyed by MIU id and keeps it in step with incoming
 * frames. Initialize(FrameManager) must run first: it subscribes ReceivedFrame and
 * ReceivedWrongFrame and stores the driver that removals and clears are forwarded to. A frame from
 * an unknown id creates and registers a new Cyble, and a frame from a known id moves that entry's
 * state. Ids dropped by CybleRemove are remembered so their later frames are ignored until
 * CybleListClear. Changes are reported to subscribed UpdateCyble delegates as an Operation, and a
 * listener can veto an Add by throwing during Check.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Linq;

using Galrivan.RWCybleTool.Utils.Frames;
using Galrivan.RWCybleTool.Utils.Product;
using System.Threading;
using Galrivan.RWCybleTool.Utils.Connection;
using Galrivan.RWCybleTool.Utils.Alarm;

namespace Galrivan.RWCybleTool.Utils.Cyble
{
    public static class CybleManager
    {
        /// <summary>
        /// The cyble argument is null for ClearList, and for Remove when the id was not registered.
        /// </summary>
        public delegate void UpdateCyble(Cyble.Operation op, ICyble miu);

        /// <summary>
        /// Keyed by MiuId; Add and Remove change it only between Lock and Unlock.
        /// </summary>
        private static readonly Dictionary<string, ICyble> cybles = new Dictionary<string, ICyble>();
        /// <summary>
        /// Ids removed through CybleRemove; both frame handlers return early for these, so a
        /// removed device is not re-created by its next broadcast. Only CybleListClear empties it.
        /// </summary>
        private static readonly List<string> removedCybles = new List<string>();

        /// <summary>
        /// rootSync guards only the syncUpdate flag; the flag itself stays set for the whole span
        /// between Lock and Unlock.
        /// </summary>
        private static volatile object rootSync = new Object();
        private static ICommands driver = null;
        static volatile bool syncUpdate = false;

        /// <summary>
        /// Busy-waits for the flag; the check and the set are done together under one lock, so
        /// only one caller passes at a time.
        /// </summary>
        private static void Lock()
        {
            while (true)
            {
                lock (rootSync)
                {
                    if (!syncUpdate) { syncUpdate = true; return; }
                }
                // The wait happens outside the lock, so Unlock can take rootSync and clear the
                // flag meanwhile.
                Thread.Sleep(20);
            }
        }

        private static void Unlock()
        {
            lock (rootSync) syncUpdate = false;
        }

        // RetroCompatibility
        public static IEnumerable<ICyble> GetMiusList
        {
            // Returns an array snapshot, so callers can iterate while entries are added or removed
            // without the dictionary's enumeration error.
            get { return cybles.Values.ToArray<ICyble>(); }
        }

        private static UpdateCyble receivers;
        public static void AddListner(UpdateCyble elem)
        {
            // Delegates combine, so subscribing the same handler twice makes it run twice per
            // notification.
            receivers += elem;
        }

        public static void RemoveListner(UpdateCyble elem)
        {
            receivers -= elem;
        }

        private static void UpdateListner(Cyble.Operation op, ICyble miu)
        {
            // Null when nobody is subscribed. Exceptions thrown by a listener propagate to the
            // caller, which Add relies on for the Check step.
            if (receivers != null)
            {
                receivers(op, miu);
            }
        }

        /// <summary>
        /// Without this call no frames arrive and driver stays null, so CybleRemove and
        /// CybleListClear skip the driver.
        /// </summary>
        public static void Initialize(FrameManager manager)
        {
            manager.AddListener(ReceivedFrame);
            manager.WrongFrameAddListener(ReceivedWrongFrame);
            driver = manager.Driver;
        }

        /// <summary>
        /// Puts an entry back to its starting point: Reset, then WaitValidation, then an Update
        /// notification. Only the concrete Cyble type is accepted; any other ICyble throws
        /// InvalidCastException.
        /// </summary>
        private static void Initialize(ICyble miu)
        {
            Cyble tmp = miu as Cyble;
            if (tmp == null)
            {
                throw new InvalidCastException("CybleManager.Initialaze ICyble -> Cyble");
            }
            tmp.Reset();
            tmp.Status = Cyble.State.WaitValidation;
            UpdateListner(Cyble.Operation.Update, tmp);
        }

        /// <summary>
        /// Order matters: listeners see Create, then Check; an exception from any Check listener
        /// returns false before the entry is stored. Only after that is the entry inserted under
        /// the lock and initialized. An id already present returns false and logs at Error level.
        /// </summary>
        public static bool Add(ICyble miu)
        {
            if (!cybles.ContainsKey(miu.Id))
            {
                Log(Logger.Level.Debug, String.Format("Add->  miu id in cyble, miu ID '{0}'", miu.Id));

                UpdateListner(Cyble.Operation.Create, miu);

                try
                {
                    UpdateListner(Cyble.Operation.Check, miu);
                }
                catch (Exception ex)
                {
                    Log(Logger.Level.Debug,
                        String.Format("Add-> miu ID '{0}' error {1} -> Adding abort", miu.Id, ex.Message));
                    return false;
                }
                Lock();
                cybles.Add(miu.Id, miu);
                Unlock();
                Initialize(miu);

                Log(Logger.Level.Debug, String.Format("Add-> miu ID '{0}' added", miu.Id));

                return true;
            }
            Log(Logger.Level.Error, String.Format("-> Add miu id in cyble, miu ID '{0}' not in cybleDictionnary", miu.Id));

            return false;
        }

        /// <summary>
        /// Returns true and re-runs Initialize for a known id; an unknown id only logs and returns
        /// false.
        /// </summary>
        public static bool Reset(string cybleId)
        {
            if (cybles.ContainsKey(cybleId))
            {
                Initialize(cybles[cybleId]);
                Log(Logger.Level.Debug, String.Format("Reset Miu {0}", cybleId));
                return true;
            }
            Log(Logger.Level.Debug, String.Format("Reset unknown Miu {0}", cybleId));
            return false;
        }

        /// <summary>
        /// Unknown ids give false, the same result as a known non-basic device.
        /// </summary>
        public static bool IsBasic(string cybleId)
        {
            if (cybles.ContainsKey(cybleId))
            {
                ICyble cyble = cybles[cybleId];
                Log(Logger.Level.Debug, String.Format("IsBasic Miu {0} [{1}]", cybleId, cyble.IsBasic));
                return cyble.IsBasic;
            }
            Log(Logger.Level.Debug, String.Format("IsBasic unknown Miu {0}", cybleId));
            return false;
        }

        /// <summary>
        /// Unknown ids give an empty string.
        /// </summary>
        public static string Meter(string cybleId)
        {
            if (cybles.ContainsKey(cybleId))
            {
                ICyble cyble = cybles[cybleId];
                Log(Logger.Level.Debug, String.Format("Meter Miu {0} [{1}]", cybleId, cyble.Meter));
                return cyble.Meter;
            }
            Log(Logger.Level.Debug, String.Format("Meter unknown Miu {0}", cybleId));
            return "";
        }

        /// <summary>
        /// Linear scan with an ordinal, case-sensitive comparison; if several devices share a
        /// meter, the first in dictionary enumeration order wins. No match gives an empty string.
        /// </summary>
        public static string MiuFromMeter(string meter)
        {
            var cybleSearched = from cyble in cybles
                                where String.CompareOrdinal(meter, cyble.Value.Meter) == 0
                                select cyble.Value;

            if (cybleSearched.Any())
            {
                var cyble = cybleSearched.ElementAt(0);
                Log(Logger.Level.Debug, String.Format("Meter Miu {0} [{1}]", cyble.Id, cyble.Meter));
                return cyble.Id;
            }
            Log(Logger.Level.Debug, String.Format("Miu with Meter is unknown {0}", meter));
            return "";
        }

        private static void Log(Logger.Level level, string msg)
        {
            string message = "CybleManager " + msg;
            Logger.Instance.Log(Logger.Module.Cybles, level, message);
        }

        // Retrocompatibility
        // Initialize when add
        public static void AddCyble(IFrame frame, ProductType productType = ProductType.Unknown)
        {
            // Passes a null header, so the new entry is built from the frame's own manufacturer,
            // version and device.
            AddCyble(frame, null, productType);
        }

        // P17_Offsp
        public static void AddCyble(IFrame frame, Header header, ProductType productType = ProductType.Unknown)
        {
            // Acts only when the frame implements IFrameBase and its id is not yet registered; a
            // known id does nothing. With ProductType.Unknown the product is derived from the
            // frame's version and manufacturer. The frame is fed to the new Cyble before Add, and
            // any exception is logged rather than thrown. Add's result is not checked.
            try
            {
                IFrameBase iframe = frame as IFrameBase;
                if (iframe != null)
                {
                    if (GetCyble(iframe.MiuId) == null)
                    {
                        Log(Logger.Level.Debug, "AddCyble(frame)-> Add cyble " + frame.MiuId);

                        Cyble cyble = null;

                        ProductType product = productType == ProductType.Unknown
                            ? ProductHelper.VersionToProduct(iframe.Version, iframe.ManufacturerId)
                            : productType;

                        if (header != null)
                        {
                            cyble = new Cyble(iframe.MiuId,
                                              header,
                                              product, frame.Norm);
                        }
                        else
                        {
                            cyble = new Cyble(iframe.MiuId,
                                              iframe.ManufacturerId, iframe.Version, iframe.Device,
                                              product, frame.Norm);
                        }
                        cyble.ReceivedFrame(frame);
                        Add(cyble);
                        Log(Logger.Level.Info, "AddCyble(frame)-> Cyble added" + cyble.ToString());
                    }
                }
                else
                {
                    Log(Logger.Level.Error, "AddCyble(frame)-> Add cyble, source null");
                }
            }
            catch (Exception ex)
            {
                Log(Logger.Level.Error, "AddCyble(frame)-> Add cyble(IFrame) exception " + ex.Message);
            }
        }

        /// <summary>
        /// Builds a device from raw identification fields only, with no frame data; the norm
        /// defaults to MBus and exceptions are logged, not thrown.
        /// </summary>
        public static void AddCyble(string id, int manufac, byte version, byte device,
            FrameManager.Norm norm = Frames.FrameManager.Norm.MBus)
        {
            try
            {
                Log(Logger.Level.Debug, "AddCyble-> Add cyble " + id);
                Add(new Cyble(id, manufac, version, device, ProductHelper.VersionToProduct(version, manufac), norm));
                Log(Logger.Level.Debug, "AddCyble-> Cyble added " + id);
            }
            catch (Exception e)
            {
                Log(Logger.Level.Error, "-> Add cyble(string...) exception " + e.Message);
            }
        }

        //P17_Offsp
        public static void AddCyble(string id, Header header, FrameManager.Norm norm = Frames.FrameManager.Norm.MBus)
        {
            // Only the manufacturer, version and device of the header are used here.
            AddCyble(id, header.Manufacturer, header.Version, header.Device, norm);
        }

        public static ICyble GetCyble(string miu)
        {
            // Null or blank ids return null instead of reaching ContainsKey, which would throw on
            // null.
            if (!string.IsNullOrWhiteSpace(miu) && cybles.ContainsKey(miu))
                return cybles[miu];
            return null;
        }

        //P17_Offsp
        public static ICyble GetCyble(Header header)
        {
            // Matches on the formatted MBusAddress string, so devices with equal manufacturer,
            // version, device and numeric meter are the same. The MBusAddress constructor parses
            // header.Meter with int.Parse, so a non-numeric meter throws FormatException from
            // here.
            if (header == null) return null;
            var address = new MBusAddress(header).ToString();
            return cybles.Values.FirstOrDefault(val => val.MBusAddress.ToString() == address);
        }

        private static void Remove(string id)
        {
            Log(Logger.Level.Debug, "Remove-> Cyble " + id);
            Lock();
            cybles.Remove(id);
            Unlock();
            Log(Logger.Level.Error, "-> Cyble Removed " + id);
        }

        /// <summary>
        /// The driver and the listeners are told about the removal even for an unknown id; in that
        /// case cyble stays null and the id is not added to removedCybles.
        /// </summary>
        public static void CybleRemove(string miu)
        {
            ICyble cyble = null;
            if (cybles.ContainsKey(miu))
            {
                cyble = cybles[miu];
                Remove(miu);
                removedCybles.Add(miu);
            }
            if (driver != null)
            {
                driver.CybleRemove(miu);
            }
            UpdateListner(Cyble.Operation.Remove, cyble);
        }

        public static void CybleListClear()
        {
            // Runs before the collections are emptied.
            Logger.ToXmlFramesCyble(true);

            Log(Logger.Level.Debug, "CybleManager Clear Cyble list ");

            cybles.Clear();
            // Clearing removedCybles lets previously removed devices be re-created by their next
            // frames.
            removedCybles.Clear();
            UpdateListner(Cyble.Operation.ClearList, null);
            if (driver != null)
            {
                driver.CybleListClear();
            }
        }

        public static void ReceivedFrame(IFrame frame)
        {
            string miu = frame.MiuId;
            if (removedCybles.Contains(miu)) { return; }
            if (cybles.ContainsKey(miu))
            {
                Cyble cyble = cybles[miu] as Cyble;
                Cyble.State state = cyble.Status;
                // A device in Error, Enable or Disable state is first told a valid frame arrived
                // and listeners are notified. Other states, such as WaitValidation, skip straight
                // to receiving the frame.
                if (state == Cyble.State.Error || state == Cyble.State.Enable || state == Cyble.State.Disable)
                {
                    cyble.ReceivedFrame(true);
                    UpdateListner(Cyble.Operation.Update, cyble);
                }
                cyble.ReceivedFrame(frame);
            }
            else
            {
                // Received a broadcast frame not already in cyble (will be added)
                AddCyble(frame, ProductType.Unknown);
            }
        }

        /// <summary>
        /// Known, non-disabled devices record a failed frame; listeners hear about it only when
        /// that failure turns the state into Disable. Already disabled devices are left alone.
        /// Unknown ids are registered from the raw fields.
        /// </summary>
        public static void ReceivedWrongFrame(string cybleId, int cybleManufac, byte version, byte device)
        {
            if (removedCybles.Contains(cybleId))
            {
                Log(Logger.Level.Debug, String.Format("ReceivedWrongFrame -> Cyble is removed {0}", cybleId));
                return;
            }

            if (cybles.ContainsKey(cybleId))
            {
                Log(Logger.Level.Debug, String.Format("ReceivedWrongFrame -> Cyble is known {0}", cybleId));
                Cyble cyble = cybles[cybleId] as Cyble;

                if (cyble.Status != Cyble.State.Disable)
                {

                    cyble.ReceivedFrame(false);
                    if (cyble.Status == Cyble.State.Disable)
                    {
                        UpdateListner(Cyble.Operation.Update, cyble);
                    }
                }
            }
            else
            {
                // Received a broadcast frame not already in cyble
                AddCyble(cybleId, cybleManufac, version, device);
                Log(Logger.Level.Debug, String.Format("ReceivedWrongFrame -> AddCyble  {0}", cybleId));
            }
        }

        //P17_Offsp
        public static void ReceivedWrongFrame(string cybleId, Header header)
        {
            if (header == null)
            {
                // A missing header still records the failure, using zero for manufacturer, version
                // and device.
                ReceivedWrongFrame(cybleId, 0, 0, 0);
                return;
            }
            ReceivedWrongFrame(cybleId, header.Manufacturer, header.Version, header.Device);
        }

        public static IFrame CybleFrame(string cybleId, FrameManager.Frame type)
        {
            if (cybles.ContainsKey(cybleId))
            {
                // Unknown ids return null after logging.
                return (cybles[cybleId] as Cyble).Frame(type);
            }
            Log(Logger.Level.Debug, String.Format("CybleFrame unknown Miu {0} frame {1}", cybleId, type));
            return null;
        }

        public static IEnumerable<EAlarmType> Cyblealarms(string miu)
        {
            if (cybles.ContainsKey(miu))
            {
                // Unknown ids return null, not an empty sequence.
                return cybles[miu].Alarms;
            }
            Log(Logger.Level.Debug, String.Format("Cyblealarms unknown Miu {0}", miu));
            return null;
        }

        /// <summary>
        /// Writes a Cybles wrapper with each device's XML one tab deeper and on its own line. The
        /// foreach casts every value to Cyble, so any other ICyble type throws
        /// InvalidCastException.
        /// </summary>
        public static void ToXml(string indent, Stream stream)
        {
            string localIndent = indent + "\t";
            WriteStringToStream(stream, indent + "<Cybles>");
            foreach (Cyble cyble in cybles.Values)
            {
                WriteStringToStream(stream, "\n" + cyble.ToXml(localIndent));
            }
            WriteStringToStream(stream, "\n" + indent + "</Cybles>\n");
        }

        private static void WriteStringToStream(Stream stream, String value)
        {
            // UTF-8 bytes without a byte order mark; the stream is neither flushed nor closed
            // here, so the caller owns it.
            byte[] byteValue = Encoding.UTF8.GetBytes(value);
            stream.Write(byteValue, 0, byteValue.Count());
        }
    }
}
