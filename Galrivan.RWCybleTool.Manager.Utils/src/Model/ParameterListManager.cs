/*
 * Keeps an editable view list of parameters in step with a source list and writes edited values
 * back to that source. FilterParameters stores the source in Parameters and fills ParametersView
 * with copies. Volume and Pulse entries get new display names. When the gas flag is on, two extra
 * gas entries are inserted into the view; when it is off, they are removed. UpdateParametersList
 * asks the view to finish its update, then pushes each view entry back into the source entry with
 * the same Id. Filling and gas updates run through ExecuteSync, which holds syncRoot and the
 * internalUpdate flag while a command runs.
 */
using Galrivan.Mcn.Utils;
using Galrivan.RWCybleTool.Manager.Utils;
using Galrivan.RWCybleTool.Manager.Utils.ViewUtils;
using Galrivan.RWCybleTool.Utils;
using Galrivan.RWCybleTool.Utils.Frames;
using Galrivan.RWCybleTool.Utils.Parameters;
using Galrivan.RWCybleTool.Utils.Product;
using Galrivan.RWCybleTool.Utils.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;

namespace Galrivan.RWCybleTool.Manager.Utils.Model {
    public abstract class ParameterListManager : ExecuteLog<object>, IParameterListManager, IDisposable, INotifyPropertyChanged {
        /// <summary>
        /// Guards FilterParameters and ExecuteSync. C# locks are re-entrant, so ExecuteSync can
        /// take this lock again inside FilterParameters on the same thread.
        /// </summary>
        private readonly Object syncRoot = new object();

        private bool isGasMeter;

        /// <summary>
        /// Last value passed to CurrentCyble; SetGas and the parameterless ParametersUpdate reuse
        /// it.
        /// </summary>
        private string currentMiu;

        /// <summary>
        /// Busy flag for ExecuteSync. It is protected, so derived code can also set it and hold
        /// back ExecuteSync.
        /// </summary>
        protected bool internalUpdate;

        protected readonly ProductType productType;
        /// <summary>
        /// Source list set by FilterParameters; UpdateParametersList writes view values back into
        /// its items.
        /// </summary>
        protected IEnumerable<ViewDataParameter> Parameters { get; private set; }
        /// <summary>
        /// Holds copies of the source items, never the items themselves.
        /// </summary>
        public ViewCollection<ViewDataParameter> ParametersView { get; private set; }

        public bool IsGasCyble {
            get {
                return isGasMeter;
            }
            set {
                SetGas(value);
            }
        }

        protected ProductType ProductType {
            get {
                return productType;
            }
        }

        /// <summary>
        /// Never assigned in this class. Dispose uses medium to tell whether specific parameters
        /// exist, and GasParametersAdd inserts pulseX10 and uncorrected as they are.
        /// </summary>
        protected ViewDataParameter medium;
        protected ViewDataParameter pulseX10;
        protected ViewDataParameter uncorrected;

        /// <summary>
        /// Only a real change raises IsGasCyble and reruns the gas add or remove step for
        /// currentMiu, so setting the same value twice does nothing.
        /// </summary>
        private void SetGas(bool value) {
            var previousIsGasMeter = isGasMeter;
            isGasMeter = value;
            if (previousIsGasMeter == isGasMeter) {
                return;
            }
            OnPropertyChanged(NameOf<ParameterListManager>.Property(model => model.IsGasCyble));
            ParametersUpdate(this.currentMiu);
        }

        protected ParameterListManager(ProductType product)
            : base("ParameterListManager") {

            productType = product;

            // The view starts empty, so the first FilterParameters counts as a first fill and runs
            // InitSpecificParameters.
            ParametersView = new ViewCollection<ViewDataParameter>();
        }

        public void Dispose() {
            // FreeSpecificParameters runs only when a derived class has set medium.
            if (medium == null) {
                return;
            }
            FreeSpecificParameters();
        }

        public virtual void CurrentCyble(string miu) {
            currentMiu = miu;
        }

        protected void ParametersUpdate() {
            // A null currentMiu, as before CurrentCyble is called, is not equal to string.Empty
            // and still passes.
            if (currentMiu != string.Empty) {
                ParametersUpdate(currentMiu);
            }
        }

        public void FilterParameters(IEnumerable<ViewDataParameter> parameters, string miu) {
            lock (syncRoot) {
                Parameters = parameters;
                ParametersView.Setting();
                AddAllParameters(miu);
                ParametersView.Set();
            }
        }

        public void UpdateParametersList(ViewCollection<ViewDataParameter> parameters) {
            Log(Logger.Level.TRACE, "->UpdateParametersList");

            // A timeout is logged and shown to the user, but execution goes on to the error check.
            if (!ResquestUpdateList()) {
                Log(Logger.Level.ERROR, "Error !!!  Request Update List  !!! --- ParametersViewModel Internal error");
                Logger.UIMessage("!!!  Request Update List  !!!", "ParameterListManagerModel Internal error", false, false);
            }

            // If the view reports an update error, nothing is written back to the source list.
            if (ErrorUpdateParameters()) {
                return;
            }

            UpdateParametersList();

            Log(Logger.Level.TRACE, "->UpdateParametersList  ended");
        }

        public void UpdateParametersList() {
            Log(Logger.Level.TRACE, "------------------ UpdateParametersList -----------------------");
            foreach (var param in ParametersView) {
                UpdateParametersList(param);
            }
            Log(Logger.Level.TRACE, "--------------------------------------------------------------");
        }

        public ViewDataParameter DataParameter(ParamReference reference) {
            // Returns the first view entry that the product's config matches to the reference, or
            // null if none matches.
            IParametersConfig confParam = ManagerFactory.ParametersConfig(ProductType);
            var param = ParametersView.Where(arg => confParam.IsA(arg, reference));
            if (!param.Any()) {
                return null;
            }
            return param.ElementAt(0);
        }

        public IViewDataParameter IDataParameter(ParamReference reference) {
            return this.DataParameter(reference);
        }

        /// <summary>
        /// Same first-match lookup as above, but over any parameter list, for a given product type.
        /// </summary>
        public static IDataParameter DataParameter(ProductType module, IEnumerable<IDataParameter> parameters, ParamReference reference) {
            IParametersConfig confParam = ManagerFactory.ParametersConfig(module);
            var param = parameters.Where(arg => confParam.IsA(arg, reference));
            if (param.Any()) {
                return param.ElementAt(0);
            }
            return null;
        }

        public static int DataParameterId(ProductType module, ParamReference reference) {
            return ManagerFactory.ParametersConfig(module).ToInt(reference);
        }

        public virtual bool Skip(string miu, IDataParameter param) {
            return false;
        }

        private void AddAllParameters(string miu) {
            ExecuteSync(AddAllParametersSync);
            ParametersUpdate(miu);
        }

        private void AddAllParametersSync() {

            // True only when the view was empty on entry, which marks the first fill; it is passed
            // to ExecuteUnsafe with the add and update routines.
            bool first = !ParametersView.Any();

            foreach (var p in Parameters) {
                ExecuteUnsafe(p, first, AddParametersView, UpdateParametersView);
            }

            if (!first) {
                return;
            }

            // Runs only on the first fill, after every source item has been copied into the view.
            InitSpecificParameters();
        }

        protected virtual void InitSpecificParameters() { }
        protected virtual void FreeSpecificParameters() { }

        private void GasParametersAddError() {
            Log(Logger.Level.ERROR, "Specifics Gas Parameters doesn't exist !");
            throw new Exception("Specifics Gas Parameters doesn't exist !");
        }

        private void GasParametersAdd() {

            // Gas entries already present means the step has run, so inserting them again would
            // duplicate them.
            if (ParametersView.Any(IsGasParameter)) {
                return;
            }

            if (Parameters == null) {
                return;
            }

            IParametersConfig confPerso = ManagerFactory.ParametersConfig(ProductType);

            var volumes = Parameters.Where(IsGasParameter).ToList();
            // The source must hold exactly two gas parameters, one Uncorrected and one
            // PulseValuex10; any other count throws.
            if (!volumes.Any() || volumes.Count() != 2) {
                GasParametersAddError();
                return;
            }

            // TakeWhile counts the items before Volume, so inserting at that count plus one places
            // uncorrected right after Volume. For example, [A, Volume, B] gives 1 and inserts at
            // 2. The index comes from Parameters, so it lines up with the view only while both
            // hold the same items in the same order.
            int indexM3 = Parameters.TakeWhile(parameter => ((DataParameter)parameter).Id != confPerso.ToInt(ParamReference.Volume)).Count();
            ParametersView.Insert(indexM3 + 1, uncorrected);

            int indexX10 = Parameters.TakeWhile(parameter => ((DataParameter)parameter).Id != confPerso.ToInt(ParamReference.Pulse)).Count();
            ParametersView.Insert(indexX10 + 1, pulseX10);

            // Marks the Volume entry so it knows the x10 pulse entry is shown.
            ViewVolumeParameter volume = DataParameter(ParamReference.Volume) as ViewVolumeParameter;
            if (volume != null) {
                volume.PulseX10Activated = true;
            }
        }

        private void GasParametersRemoveError() {
            Log(Logger.Level.ERROR, "Specifics Gas ParametersView doesn't exist !");
            throw new Exception("Specifics Gas ParametersView doesn't exist !");
        }

        private void GasParametersRemove() {

            if (!ParametersView.Any(IsGasParameter)) {
                return;
            }

            var volumes = ParametersView.Where(IsGasParameter).ToList();

            // Removal also needs exactly two gas entries; one or three throws instead of removing
            // some of them.
            if (!volumes.Any() || volumes.Count() != 2) {
                GasParametersRemoveError();
                return;
            }

            ParametersView.Remove(volumes.ElementAt(0));
            ParametersView.Remove(volumes.ElementAt(1));

            ViewVolumeParameter volume = DataParameter(ParamReference.Volume) as ViewVolumeParameter;
            if (volume != null) {
                volume.PulseX10Activated = false;
            }
        }

        /// <summary>
        /// Matches either gas reference, so one call covers both the Uncorrected and the
        /// PulseValuex10 entries.
        /// </summary>
        protected bool IsGasParameter(IDataParameter param) {
            IParametersConfig confParam = ManagerFactory.ParametersConfig(this.ProductType);
            return confParam.IsA(param, ParamReference.Uncorrected)
                || confParam.IsA(param, ParamReference.PulseValuex10);
        }

        protected virtual bool ParametersUpdate(string miu) {
            // Always returns true; derived classes that override this method may return another
            // value.
            ExecuteSync(() => { ParametersUpdateSync(miu); });
            return true;
        }

        protected virtual void ParametersUpdateSync(string miu) {
            // Hands the gas flag, the add routine and the remove routine to ExecuteUnsafe. Derived
            // classes override this method to add their own per-cyble steps.
            ExecuteUnsafe(isGasMeter, GasParametersAdd, GasParametersRemove);
        }

        private void AddParametersView(ViewDataParameter elem) {
            IParametersConfig confPerso = ManagerFactory.ParametersConfig(ProductType);

            // Any other parameter is copied unchanged.
            if (!confPerso.IsA(elem, ParamReference.Volume) && !confPerso.IsA(elem, ParamReference.Pulse)) {
                ParametersView.Add(new ViewDataParameter(elem));
                return;
            }

            string newName = string.Empty;
            if (confPerso.IsA(elem, ParamReference.Volume)) {
                newName = ResxStrings.VolumeM3;
            }

            // Checked after Volume, so an item matching both references ends up with the pulse
            // name.
            if (confPerso.IsA(elem, ParamReference.Pulse)) {
                newName = ResxStrings.PulseWeight;
            }

            ViewDataParameter elemCustom = new ViewDataParameter(elem);
            elemCustom.SetName(newName);

            ParametersView.Add(elemCustom);

        }

        protected virtual void UpdateParametersView(ViewDataParameter elem) {
            int indexOfParameter;
            int counter = ParametersView.Count;
            // The loop does not stop at the first match, so every view entry with the same Id gets
            // the new values. Reset is called before the values are copied.
            for (indexOfParameter = 0; indexOfParameter < counter; indexOfParameter++) {
                if (elem.Id == ParametersView[indexOfParameter].Id) {
                    this.ParametersView[indexOfParameter].Reset();
                    ParametersView[indexOfParameter].Length = elem.Length;
                    ParametersView[indexOfParameter].SetValue(elem.Value);
                    ParametersView[indexOfParameter].ToUpdate = elem.ToUpdate;
                    ParametersView[indexOfParameter].Update = elem.Update;
                }
            }
        }

        protected void AddParameterIfNotPresent(ViewDataParameter elem) {
            if (ParametersView.Where(p => p.Id == elem.Id).Any()) {
                return;
            }
            ParametersView.Add(new ViewDataParameter(elem));
        }

        protected void RemoveParameterIfPresent(ViewDataParameter elem) {
            // Only the first entry with a matching Id is removed.
            var list = ParametersView.Where(p => p.Id == elem.Id);
            if (!list.Any()) {
                return;
            }
            ParametersView.Remove(list.ElementAt(0));
        }

        private bool ResquestUpdateList() {
            // Polls every 20 ms after a first 20 ms wait, for up to 4000 ms. The run counts as
            // timed out whenever 4000 ms have passed by the final check, even if updating ended at
            // the last poll.
            ParametersView.RequestUpdate();
            Thread.Sleep(20);
            int entryTick = System.Environment.TickCount;
            while (ParametersView.IsUpdating() && (System.Environment.TickCount - entryTick < 4000)) {
                Thread.Sleep(20);
            }
            if (System.Environment.TickCount - entryTick >= 4000) {
                return false;
            }
            return true;
        }

        private bool ErrorUpdateParameters() {
            Log(Logger.Level.TRACE, "->ErrorUpdateParameters " + ParametersView.ErrorUpdate);
            return ParametersView.ErrorUpdate;
        }

        private void UpdateParametersList(ViewDataParameter param) {

            // View entries with no source item of the same Id are skipped; if several source items
            // match, only the first is updated.
            var guiParams = Parameters.Where(arg => arg.Id == param.Id);

            if (!guiParams.Any()) {
                return;
            }

            var guigParam = guiParams.ElementAt(0);

            // Built before SetUpdate, so the log shows the source values before and after the
            // write.
            string prefix = String.Format("UpdateParametersList [{3}] Origine[({0}) ({1}) ({2})]", guigParam.Value, guigParam.ToUpdate, guigParam.Update, guigParam.ShortName);

            guigParam.SetUpdate(param);

            Log(Logger.Level.TRACE, String.Format("{0} Update[({1}) ({2}) ({3})]", prefix, param.Value, param.ToUpdate, param.Update));
        }

        private void ExecuteSync(ExecuteCmd<object>.Cmd cmd) {
            lock (syncRoot) {
                try {
                    // Waits while another command, or derived code, holds the flag. A command that
                    // calls ExecuteSync again would wait here forever, which is why
                    // AddAllParameters runs ParametersUpdate after its first ExecuteSync returns
                    // instead of inside it.
                    while (internalUpdate) {
                        Thread.Sleep(50);
                    }
                    internalUpdate = true;
                    cmd();
                }
                finally {
                    // Cleared in finally, so a command that throws does not leave later calls
                    // waiting.
                    internalUpdate = false;
                }
            }
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string property) {
            // With no subscribers the event is null, so raising it would throw.
            if (PropertyChanged == null) {
                return;
            }
            PropertyChanged(this, new PropertyChangedEventArgs(property));
        }
        #endregion
    }
}
