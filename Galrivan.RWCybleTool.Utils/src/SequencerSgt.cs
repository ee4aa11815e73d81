namespace Galrivan.RWCybleTool.Utils
{
    using Exceptions;
    using Frames;

    using Galrivan.RWCybleTool.Utils.Cyble;
    using Galrivan.RWCybleTool.Utils.Resources;

    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Threading;

    /// <summary>
    /// Keeps one batch per MIU, advances it as answer frames arrive, sends the resulting request to
    /// the driver and reports each change to the listeners.
    /// </summary>
    internal class SequencerSgt
    {
        //
        // Minimum definition to make code compile
        #region Minimum

        private FrameManager manager;          // Frame Manager

        private Sequencer.SequencerDelegate listeners;  // Delegate

        private readonly List<Sequencer.Batch> batchs = new List<Sequencer.Batch>(); // Batch list

        // Used by MockTest to pause Task Thread - do not remove !!!!
        internal bool running = true;      //would normaly be private

        #endregion

        #region Construction

        internal SequencerSgt()
        {
        }

        /// <summary>
        /// The copy shares the same batch list and delegate with the source, so batches added or
        /// removed through either one show in both.
        /// </summary>
        internal SequencerSgt(SequencerSgt src)
        {
            manager = src.manager;
            batchs = src.batchs;
            listeners = src.listeners;    
        }

        // Initialize
        internal void Initialize(FrameManager mng)
        {
            // Each frame received by the manager drives NextStep. When an MIU is removed in
            // CybleManager, its batch is ended.
            mng.AddListener(FrameReceived);     
            manager = mng;
            //add a listern on cyble manager to detect when the MIUs are removed, the sequencer must stop askings data from them
            // normaly this is done only when the user click an button to remove 
            CybleManager.AddListner(UpdateMiu);
        }

        // Log
        internal void Log(Logger.Level level, string msg)
        {
            string message = "Sequencer " + msg;
            Logger.Instance.Log(Logger.Module.Sequencer, level, message);
        }

        #endregion

        #region Driver Delegates

        /// <summary>
        /// Callback called by MBusDriver after receiving a frame.
        /// </summary>
        public void FrameReceived(IFrame frame)
        {
            // While stopped, frames are dropped and every batch stays on its current step until
            // Start is called.
            if (frame == null || !running)
            {
                return;
            }

            // A change is required for bgx600 as the frame does not contain an address
            NextStep(frame.MiuId, frame.Frame);
        }
        #endregion

        #region Next Step

        /// <summary>
        /// Order matters here. Listeners see the new step before the request reaches the driver,
        /// and they only see a finished batch after the driver call.
        /// </summary>
        internal FrameManager.Request RequestToDriver(string miu, FrameManager.Frame frm, Sequencer.Batch task)
        {
            // Clears the previous error so that ToString shows the current request instead.
            task.ErrorReset();
            FrameManager.Request rqt = task.NextStep(frm);
            if (!task.Done)
            {
                Send(task);
            }
            // End is still sent to the driver before the batch is dropped; Remove then notifies
            // the listeners once more.
            if (rqt == FrameManager.Request.End)
            {
                manager.Driver.NextRequest(miu, rqt);
                Remove(miu);
            }
            else if (rqt != FrameManager.Request.Unknown)
            {
                manager.Driver.NextRequest(miu, rqt);
            }

            if (task.Done)
            {
                Send(task);
            }

            return rqt;
        }

        /// <summary>
        /// Returns Unknown, and nothing is sent, when the MIU is empty, when it has no batch or a
        /// finished one, or when any exception is thrown.
        /// </summary>
        public FrameManager.Request NextStep(string miu, FrameManager.Frame frm)
        {
            if (string.IsNullOrEmpty(miu))
            {
                Log(Logger.Level.Error, "NextStep no Miu information !");
                return FrameManager.Request.Unknown;
            }
            Sequencer.Batch batch = null;

            try
            {
                // Add replaces any existing batch for the same MIU, so at most one batch can
                // match.
                batch = batchs.Find(arg => miu.Equals(arg.Miu));
                if (null == batch || batch.Done)
                {
                    return FrameManager.Request.Unknown;
                }
                return RequestToDriver(miu, frm, batch);
            }
            catch (ComException comEx)
            {
                // Only these two driver errors are shown to listeners through the batch; any other
                // ComException is only logged.
                if (batch != null && comEx.Error == ComException.ErrorCode.NoSlaveLeftInTable)
                {
                    batch.Error(ResxErrors.NoSlaveLeftInTable);
                    Send(batch);
                }
                else if (batch != null && comEx.Error == ComException.ErrorCode.NoMailBoxAvailable)
                {
                    batch.Error(ResxErrors.NoMailBoxAvailable);
                    Send(batch);
                }
                else
                {
                    // Log the error.
                    Log(Logger.Level.Error, string.Format("NextStep Exception {0} code : {1} ", comEx.Message, comEx.Error));
                }
                
                return FrameManager.Request.Unknown;

            }
            catch (Exception ex)
            {
                // Log the error.
                Log(Logger.Level.Error, "NextStep Exception  " + ex.Message);
                // Display a message to the user.
                Logger.UIMessage(UtilsFactory.ErrorManager().Message(ErrorLevel.Frame));
                return FrameManager.Request.Unknown;
            }
        }

        #endregion
        #region Add Remove
        //add a batch
        public bool Add(string name, string miu, FrameManager.Frame[] frames, FrameManager.Request[] requests)
        {
            // A new batch for an MIU that is already known replaces the old one and discards its
            // progress. Any exception makes this return false.
            try
            {
                // Create a task
                var newbatch = new Sequencer.Batch(name, miu);
                int index = batchs.FindIndex(arg => miu.Equals(arg.Miu));
                if (0 > index)
                {
                    batchs.Add(newbatch);
                }
                else
                {
                    batchs[index] = newbatch;
                }

                // Add the frames and requests to the task
                for (index = 0; index < frames.Length; index++)
                {
                    newbatch.Add(frames[index], requests[index]);
                }

                // Check if should finish with End
                if (requests.Length > frames.Length)
                {
                    // Only the length of requests is checked here; the value of the extra request
                    // is not read. A NoOp frame lets the End step be taken on whatever frame
                    // arrives next.
                    newbatch.Add(FrameManager.Frame.NoOp, FrameManager.Request.End);
                }
                // check if this MIU support enhaced
                newbatch.CheckBasic();
                // Send First Request Task
                Send(newbatch);  //send request to driver if required.
            }
            catch (Exception e)
            {
                // Log the error.
                Log(Logger.Level.Error, "Add Exception  " + e.Message);
                return false;
            }
            return true;
        }

        // Remove the request from the list
        public bool Remove(string miu)
        {
            // An unknown MIU counts as success. Listeners see the batch one last time before it is
            // dropped.
            try
            {
                int index = batchs.FindIndex(arg => miu.Equals(arg.Miu));
                if (0 > index)
                {
                    return true;
                }
                Send(batchs[index]);
                batchs.RemoveAt(index);
            }
            catch (Exception e)
            {
                // Log the error.
                Log(Logger.Level.Error, "Remove Exception  " + e.Message);
                return false;
            }
            return true;
        }

        // Remove the request from the list
        public bool Ending(string miu)
        {
            try
            {
                int index = batchs.FindIndex(arg => miu.Equals(arg.Miu));
                if (0 > index)
                {
                    return true;
                }
                // Moving the index to the end makes Done true, so listeners receive the batch as
                // finished.
                batchs[index].Ending();
                Send(batchs[index]);
                batchs.RemoveAt(index);
            }
            catch (Exception e)
            {
                // Log the error.
                Log(Logger.Level.Error, "Ending Exception  " + e.Message);
                return false;
            }
            return true;
        }

        internal bool IsDone(string miu)
        {
            try
            {
                // An unknown MIU gives -1 and the indexer throws; the catch then reports it as
                // done.
                int index = batchs.FindIndex(arg => miu.Equals(arg.Miu));
                return batchs[index].Done;
            }
            catch (Exception e)
            {
                // Log the error.
                Log(Logger.Level.Error, "IsDone Exception  " + e.Message);
                return true;
            }
        }

        private void Clear()
        {
            batchs.Clear();
        }
        internal void ClearEnded()
        {
            // Goes backwards so that RemoveAt does not shift entries that have not been visited
            // yet.
            for (int i = batchs.Count - 1; i >= 0; i--)
            {
                if (batchs[i].Done)
                {
                    batchs.RemoveAt(i);
                }
            }
        }
        private bool HaveBatch(string miu)
        {
            return batchs.Exists(arg => arg.Miu.Equals(miu));
        }

        //the cyble was updated
        private void UpdateMiu(Cyble.Cyble.Operation op, ICyble miu)
        {
            switch (op)
            {
                case Cyble.Cyble.Operation.Remove:
                    if (HaveBatch(miu.Id))
                    {
                        // Ending is used rather than Remove so that listeners get the batch in its
                        // finished state.
                        Ending(miu.Id);
                    }
                    break;

                case Cyble.Cyble.Operation.ClearList:
                    // Drops every batch without notifying the listeners.
                    Clear();
                    break;
            }
        }

        #endregion
        #region send to UI Datalog
        /// <summary>
        /// method called by the Datalog view when selecting, the listeners are called to updated the MIU status
        /// </summary>
        public void AddLisner(Sequencer.SequencerDelegate listern)
        {
            listeners += listern;
        }

        // Remove a listener
        public void RemoveLisner(Sequencer.SequencerDelegate listern)
        {
            if (null != listern && null != listeners)
            {
                listeners -= listern;
            }
        }

        // Delegate send to listeners
        private void Send(Sequencer.Batch batch)
        {
            // A listener exception is logged so it cannot break the step sequence, but listeners
            // after the failing one in the delegate list are skipped.
            try
            {
                if (listeners != null)
                {
                    listeners(batch);
                }
            }
            catch (Exception e)
            {
                Log(Logger.Level.Error, "Sequencer -> Send Exception  " + e.Message);
            }
        }
        #endregion

    }
}
