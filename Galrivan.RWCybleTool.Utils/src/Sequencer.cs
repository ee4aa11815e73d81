namespace Galrivan.RWCybleTool.Utils
{
    using Cyble;
    using Frames;
    using System;
    using System.Collections.Generic;
    using System.Threading;

    /// <summary>
    /// Static front over the single SequencerSgt instance.
    /// </summary>
    public static class Sequencer
    {

        /// <summary>
        /// Single instance of Sequencer. is private otherwise we need to use alias to access it
        /// there is also the static metthods.
        /// </summary>
        private static readonly SequencerSgt instance = new SequencerSgt();

        internal static void Initialize(FrameManager mng)
        {
            instance.Initialize(mng);
        }

        public static void Start()
        {
            instance.running = true;
        }
        /// <summary>
        /// Stopping keeps all batches and only ignores incoming frames.
        /// </summary>
        public static void Stop()
        {
            instance.running = false;
        }

        /// <summary>
        /// Callback called by MBusDriver after receiving a frame.
        /// </summary>
        public static void FrameReceived(IFrame frame)
        {
            instance.FrameReceived(frame);
        }

        /// <summary>
        /// Called by the Driver after receiving a frame and giving it to the Sequencer. Returns the next request to send to the Driver - is public because it is called by the unit tests
        /// </summary>
        public static FrameManager.Request NextStep(string miu, FrameManager.Frame frm)
        {
            return instance.NextStep(miu, frm);
        }

        //called by view/Logout to add a new batch - is public because it is called by the unit tests
        public static bool Add(string name, string miu, FrameManager.Frame[] frames, FrameManager.Request[] requests)
        {
            return instance.Add(name, miu, frames, requests);
        }

        //called by view/Logout to remove a batch - is public because it is called by the unit tests
        public static bool Remove(string miu)
        {
            return instance.Remove(miu);
        }

        public static bool IsDone(string miu)
        {
            return instance.IsDone(miu);
        }
        public static bool Ending(string miu)
        {
            return instance.Ending(miu);
        }
        

        //called by the UI to add a method to de delegate array
        public static void AddLisner(SequencerDelegate listern)
        {
            instance.AddLisner(listern);
        }

        // Remove a listener
        public static void RemoveLisner(SequencerDelegate listern)
        {
            instance.RemoveLisner(listern);
        }

        public static void ClearEnded()
        {
            instance.ClearEnded();
        }

        #region Internal Batch Element

        // a batch element = a frame and a request
        internal class BatchElem
        {
            public BatchElem(FrameManager.Frame frm,FrameManager.Request rqt)
            {
                Frame = frm;
                Request = rqt;
            }

            public FrameManager.Frame Frame { get; private set; }
            public FrameManager.Request Request { get; private set; }
           
        }
        #endregion

        public delegate void SequencerDelegate(Batch batch);

        #region Batch Definition

        // Batch : name, miu, list of elem
        public class Batch
        {
            /// <summary>
            /// After 20 consecutive frames that do not match, the batch is ended and the user is
            /// told there is no answer.
            /// </summary>
            private const int maxRetry = 20;
            // Batch identifiants
            public readonly string Miu;
            public readonly string Name;

            // Batch elements and Index
            private readonly List<BatchElem> elems = new List<BatchElem>();
            private int index;
            private int nbrRetry;

            //batch error
            private string error = string.Empty;

            internal Batch(string name, string id)
            {
                Name = name; Miu = id;
            }

            internal Batch(Batch source)
            {
                nbrRetry = source.nbrRetry;
                error = source.error;
                Name = source.Name;
                Miu = source.Miu;
                elems = new List<BatchElem>(source.elems);
                index = source.index;
            }

            //for UI and a batch is done , is CONFIG or DATA
            public bool Done
            {
                get
                {
                    // Done is false before the first step. Otherwise it is true once the index is
                    // past the last element, or when the last step taken was End or SndNke. With 3
                    // elements, index 3 gives Done.
                    return !(0 == index ||
                             (elems.Count - 1 >= index && FrameManager.Request.End != elems[index - 1].Request &&
                              FrameManager.Request.SndNke != elems[index - 1].Request));
                }
            }

            public void Error(string msg)
            {
                error = msg;
            }

            public void ErrorReset()
            {
                error = string.Empty;
            }

            internal void Add(FrameManager.Frame frm, FrameManager.Request rqt)
            {
                // Adding a step clears any error.
                error = string.Empty;
                elems.Add(new BatchElem(frm, rqt));
            }

            internal FrameManager.Request NextStep()
            {
                // Advancing to a new step restarts the retry count.
                InitRetry();
                return elems[index++].Request;       
            }

            internal FrameManager.Request NextStep(FrameManager.Frame frm)
            {
                FrameManager.Request rqt = FrameManager.Request.Unknown;
                // When every step has been taken, SndNke is answered once and the index moves past
                // the end; after that, End is answered.
                if (index == elems.Count)
                {
                    rqt = FrameManager.Request.SndNke;
                    index++;
                } 
                else if (index > elems.Count || ((FrameManager.Request.End == elems[index].Request) && (frm == elems[index].Frame)))
                {
                    rqt = FrameManager.Request.End;
                    index++;
                }
                else if ((FrameManager.Frame.NoOp == elems[index].Frame) || (frm == elems[index].Frame))
                {
                    rqt = NextStep();
                }
                else if (index > 0)
                {
                    rqt = elems[index - 1].Request;
                    TestRetry();
                }
                else
                {
                    rqt = FrameManager.Request.Unknown;
                }
                // do not SndWueEnhanced on basic product and update the index
                if (CybleManager.IsBasic(Miu) && FrameManager.Request.Enhanced == rqt)
                {
                    rqt = NextStep();
                }

                return rqt;
            }
            internal void CheckBasic()
            {
                // On a basic product whose first request is Enhanced, the batch starts at index 2,
                // so the first two steps are never sent.
                if (0 == index && CybleManager.IsBasic(Miu) && FrameManager.Request.Enhanced == elems[0].Request)
                {
                    index = 2;
                }
            }

            private void InitRetry()
            {
                nbrRetry = 0;
            }
            private void TestRetry()
            {
                if (++nbrRetry < maxRetry)
                {
                    Logger.Instance.Debug("Sequencer -> TestRetry : ",nbrRetry);
                    return;
                }
                // The message runs on its own thread, so the frame path does not wait for it.
                var checkThread = new Thread(TestRetryMessage);
                checkThread.Start();
                Ending();
            }

            private void TestRetryMessage()
            {
                // A new thread does not take the caller's culture, so it is set before the
                // resource text is read.
                Configuration.SetCulture();
                Logger.UIMessage(Resources.ResxStrings.SeqNoAnswer, string.Format("{0} - {1}", Miu, Name),false, false);
            }

            internal void Ending()
            {
                index = elems.Count;
            }

            /// <summary>
            /// at debug only
            /// </summary>
            public override string ToString()
            {
                if (!string.IsNullOrEmpty(error))
                {
                    return string.Format("{0,10} {1}", Miu, error);
                }
                // Before the first step, the first request is shown; after that, the last request
                // taken is shown.
                FrameManager.Request rqt = Done ? FrameManager.Request.End : (0 == index ? elems[0].Request : elems[index-1].Request);
                string retry = (FrameManager.Request.End == rqt) ? string.Empty : string.Format("-({0})", nbrRetry);
                return string.Format("{0,10} {1,-15} - {2} {3}{4}", Miu, Name, Resources.ResxStrings.Request, rqt, retry);
            }

            // Utility for Unit Test
            protected internal virtual FrameManager.Frame WaitingFrame()
            {
                // Throws once the index has passed the last step.
                return elems[index].Frame;
            }
            protected internal virtual FrameManager.Request NextRequest()
            {
                return elems[index].Request;
            }
        }

        #endregion
    }
}
