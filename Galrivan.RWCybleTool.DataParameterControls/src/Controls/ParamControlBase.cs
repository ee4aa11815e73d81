/*
 * Base of the parameter-bound controls: a Grid that binds itself to the ViewDataParameter set as
 * its DataContext, loads its value from it and listens to its property changes. The internalUpdate
 * flag is raised while the control writes its own value or forwards it to the parameter.
 * Notifications arriving in that window are dropped, so the control's own writes do not echo back.
 * Subclasses supply the value, the reset, the reaction to parameter changes and the class name
 * used in log lines, and error state is copied into the parameter.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Galrivan.RWCybleTool.Utils;
using Galrivan.RWCybleTool.Utils.Parameters;

namespace Galrivan.RWCybleTool.DataParameterControls.Controls
{
    public abstract class ParamControlBase : Grid, IDisposable, IControlPersoParam, IControlPerso
    {
        /// <summary>
        /// Replaced on every DataContext change that carries a ViewDataParameter; null until the
        /// first one arrives.
        /// </summary>
        protected internal ViewDataParameter param;
        protected internal readonly bool dlgView;
        /// <summary>
        /// Outside dialog view, chooses whether the control shows the parameter's Update or its
        /// Value.
        /// </summary>
        protected internal readonly bool update;
        /// <summary>
        /// Raised by the UpdateInternalTry helpers and by Reset; while it is true, parameter
        /// notifications are ignored.
        /// </summary>
        protected internal bool internalUpdate;
        private bool isInError;

        /// <summary>
        /// Shapes of the commands the try helpers run, without or with one argument.
        /// </summary>
        protected delegate void Cmd();
        protected delegate void Cmd<in TCmd>(TCmd arg);

        protected abstract string ClassName();
       
        public abstract string Value { get; set; }
        
        protected abstract void ParameterChanged(string property);

        public abstract void Reset();

        protected internal ParamControlBase(bool dlgView, bool update = true)
        {
            this.dlgView = dlgView;
            this.update = update;

            DataContextChanged += ParamDataContextChanged;
        }

        /// <summary>
        /// Setting also copies the flag into the DataContext when that is a ViewDataParameter.
        /// </summary>
        public bool IsInError
        {
            get { return isInError; }
            protected set
            {
                isInError = value;
                var model = DataContext as ViewDataParameter;

                if (null != model)
                {
                    model.IsInError = isInError;
                }
            }
        }

        public virtual bool IsUnitDependent
        {
            get { return false; }
        }

        /// <summary>
        /// Returns false with a logged error when no parameter is bound; otherwise copies Value
        /// into the parameter's Update.
        /// </summary>
        public virtual bool Update(double unit = 1)
        {
            if (null == param)
            {
                return Error("Update param == null !!");
            }

            param.Update = Value;
            return true;
        }
        
        /// <summary>
        /// Dialog view shows Current; otherwise Update when the control is in update mode, else
        /// Value.
        /// </summary>
        protected virtual string ParamToValue()
        {
            return dlgView ? param.Current : (update ? param.Update : param.Value);
        }

        #region Param
        private void ValueFromParam()
        {
            Value = ParamToValue();
        }

        /// <summary>
        /// The control is cleared before the new parameter is taken, and its value is loaded under
        /// the internal-update guard before the handler is attached.
        /// </summary>
        protected virtual void Init(ViewDataParameter elem)
        {
            Reset();
            if (null != param)
            {
                param.PropertyChanged -= ParamPropertyChanged;
            }
            param = elem;
            UpdateInternalTry(ValueFromParam, "ValueFromParam");
            // Each DataContext change moves the handler from the previous parameter to the new one;
            // Dispose removes it from the current one.
            param.PropertyChanged += ParamPropertyChanged;
        }

        private void UpdateParamTry()
        {
            param.SendUpdate(Value);
        }

        protected virtual void UpdateParam()
        {
            if (null == param)
            {
                return;
            }
            UpdateTry(UpdateParamTry, "UpdateParam");
        }

        /// <summary>
        /// A DataContext that is not a ViewDataParameter is logged, leaving the current parameter
        /// and its handler in place.
        /// </summary>
        protected virtual void ParamDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ViewDataParameter elem = DataContext as ViewDataParameter; 

            if (null == elem)
            {
                Log(Logger.Level.Error, string.Format("DataContextChanged Error data type [{0}]", sender.GetType()));
                return;
            }

            Init(elem);
        }
        #endregion

        protected virtual void ProtertyChanged(string name, object value)
        {
        }

        /// <summary>
        /// Notifications from senders other than ViewDataParameter go to the ProtertyChanged hook
        /// even with no parameter bound; a null sender falls through to the normal path. Parameter
        /// notifications are dropped while internalUpdate is set.
        /// </summary>
        private void ParamPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (null != sender && !(sender is ViewDataParameter))
            {
                ProtertyChanged(e.PropertyName, sender);
            
                return;
            }
            
            if (null == param || internalUpdate)
            {
                return;
            }

            UpdateTry(ParameterChanged, e.PropertyName, "ParamPropertyChanged");
        }

        public virtual void Dispose()
        {
            if (null == param)
            {
                return;
            }

            param.PropertyChanged -= ParamPropertyChanged;
        }

        /// <summary>
        /// Runs cmd with internalUpdate set, logs any exception under the given name and rethrows
        /// it; the finally returns the flag to false even when cmd throws.
        /// </summary>
        protected void UpdateInternalTry<TCmd>(Cmd<TCmd> cmd,TCmd arg, string name)
        {
            try
            {
                internalUpdate = true;
                cmd(arg);
            }
            catch (Exception exception)
            {
                Log(Logger.Level.Error, string.Format("{0} exception {1}", name, exception.Message));
                throw;
            }
            finally
            {
                internalUpdate = false;
            }
        }

        protected void UpdateInternalTry(Cmd cmd, string name)
        {
            try
            {
                internalUpdate = true;
                cmd();
            }
            catch (Exception exception)
            {
                Log(Logger.Level.Error, string.Format("{0} exception {1}", name, exception.Message));

                throw;
            }
            finally
            {
                internalUpdate = false;
            }
        }

        /// <summary>
        /// Same logging and rethrow, but internalUpdate is left alone; the name defaults to the
        /// calling member's name.
        /// </summary>
        protected void UpdateTry<TCmd>(Cmd<TCmd> cmd, TCmd arg, [CallerMemberName] string name = null)
        {
            try
            {
                cmd(arg);
            }
            catch (Exception exception)
            {
                Log(Logger.Level.Error, string.Format("{0} exception {1}", name, exception.Message));

                throw;
            }
        }

        protected void UpdateTry(Cmd cmd, [CallerMemberName] string name = null)
        {
            try
            {
                cmd();
            }
            catch (Exception exception)
            {
                Log(Logger.Level.Error, string.Format("{0} exception {1}", name, exception.Message));

                throw;
            }
        }

        protected bool Error(string msg)
        {
            Log(Logger.Level.Error, "Error " + msg);
            return false;
        }

        /// <summary>
        /// Each line is tagged with the subclass's ClassName, e.g. 'IntControl - InitMinMax error
        /// size[3]'.
        /// </summary>
        protected void Log(Logger.Level level,string msg)
        {
            Logger.Instance.Log(Logger.Module.DataParamCtrl, level, ClassName()+" - " + msg);
        }

        public ViewDataParameter Param
        {
            get { return param; }
        }

        public bool Dlg
        {
            get { return dlgView; }
        }

    }
}
