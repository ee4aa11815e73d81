using System;
using System.Collections.Generic;
using System.Linq;
using Galrivan.RWCybleTool.Manager.Utils.Model;
using Galrivan.RWCybleTool.MBusWiredManager.Frames;
using Galrivan.RWCybleTool.Utils.Parameters;
using Galrivan.RWCybleTool.Utils.Product;

namespace Galrivan.RWCybleTool.Managers.ParameterMgt
{
    /// <summary>
    /// Checks a configuration write: keeps what was written to a meter, compares it with the next
    /// configuration read from that meter, and sends the differences (EventParametersControl) to the
    /// program.
    /// </summary>
    public class ParametersControlManager
    {
        private static readonly ParametersControlManager instance = new ParametersControlManager();

        private string miu;
        private DateTime written;
        private List<IDataParameter> expected;

        public static ParametersControlManager GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// Where the result of a check goes: the program's frame manager.
        /// </summary>
        public IEventSender EventSender { get; set; }

        /// <summary>
        /// Keeps the parameters about to be written (those marked ToUpdate) to the meter.
        /// </summary>
        public void AddParametersControl(ProductType product, string miu, List<IDataParameter> parameters)
        {
            this.miu = miu;
            written = DateTime.Now;
            expected = parameters.Where(p => p.ToUpdate).Select(p => (IDataParameter)new DataParameter(p) { Update = p.Update, ToUpdate = true }).ToList();
        }

        /// <summary>
        /// Forgets the write: a later read is not checked.
        /// </summary>
        public void CancelParametersControl()
        {
            expected = null;
        }

        /// <summary>
        /// The write failed: the user is told with the message.
        /// </summary>
        public void EndWithError(string message)
        {
            Send(new EventParametersControl(miu, new List<ParametersControlError> { new ParametersControlError { Name = message } }));
        }

        /// <summary>
        /// Compares the configuration read from a meter at timeStamp with what was written to it
        /// before; each block whose value differs is an error. Reads of other meters, or older than
        /// the write, are not checked.
        /// </summary>
        public void Control(string miu, DateTime timeStamp, IEnumerable<IDataParameter> parameters)
        {
            if (expected == null || miu != this.miu || timeStamp < written)
            {
                return;
            }
            var errors = new List<ParametersControlError>();
            foreach (var param in expected)
            {
                var read = parameters.FirstOrDefault(p => p.Id == param.Id);
                string actual = read == null ? null : read.Value;
                if (actual == null || !ConfigReadFrame.Format(new[] { param }).SequenceEqual(ConfigReadFrame.Format(new[] { new DataParameter(read) { Update = actual, ToUpdate = true } })))
                {
                    errors.Add(new ParametersControlError { Name = param.Name, Expected = param.Update, Actual = actual });
                }
            }
            expected = null;
            Send(new EventParametersControl(miu, errors));
        }

        private void Send(EventArgs evt)
        {
            if (EventSender != null)
            {
                EventSender.Send(evt);
            }
        }
    }
}
