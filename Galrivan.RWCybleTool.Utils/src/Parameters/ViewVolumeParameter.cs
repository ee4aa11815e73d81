/*
 * Keeps a volume parameter in step with its pulse and pulse x10 parameters, in both directions. A
 * volume typed by the user is turned into a pulse and an integer count, and these are pushed into
 * the pulse and volume parameters. Stored or pending parameter values are turned back into a
 * volume string for the listeners. Three fields carry the state between calls, and an inputPulse
 * of -1 makes Volume return empty. Init routes every PropertyChanged of the three parameters
 * through ParamOnPropertyChanged, while writes made by the class itself run under internalUpdate
 * so that the events they raise are ignored.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Galrivan.Mcn.Utils;
using Galrivan.RWCybleTool.Utils.Converters;
using Galrivan.RWCybleTool.Utils.Cyble;
using Galrivan.RWCybleTool.Utils.Exceptions;
using Galrivan.RWCybleTool.Utils.Resources;

namespace Galrivan.RWCybleTool.Utils.Parameters
{
    /// <summary>
    /// Affichage volume
    /// </summary>
    public class ViewVolumeParameter : ViewDataParameter, IDisposable, IViewVolumeParameter
    {                       // ############################### Declaration des variables ############################
        #region connstantes Declaration
       
        /// <summary>
        /// Valeur limite ou le volume est 0
        /// </summary>
        protected const decimal EPSILON = 0.0000000001m;
        /// <summary>
        /// Highest pulse accepted by ParamToInputVolume when it adds the x10 step.
        /// ChangedPulseX10Update and PropertyChangedPulseX10Update compare with the same value 7
        /// written out.
        /// </summary>
        private const int  MAX_PULSE = 7;
        #endregion

        #region Attributes Declaration
        
        /// <summary>
        /// Pulse
        /// </summary>
        protected internal readonly ViewDataParameter paramPulse;
        /// <summary>
        /// Pulse x 10
        /// </summary>
        protected internal readonly ViewDataParameter paramPulseX10;
        /// <summary>
        /// Converter
        /// </summary>
        protected internal readonly IVolumeConverter volumeConverter;
        /// <summary>
        /// Recoit de la valeur à mettre en MAJ
        /// </summary>
        protected internal bool internalUpdate;
        /// <summary>
        /// Volume as a decimal, as typed or as decoded from the parameter. A value within EPSILON
        /// of zero is treated as zero.
        /// </summary>
        protected internal decimal inputVolume;
        /// <summary>
        /// Pulse the inputVolume was expressed with. VolumeInPulse uses it, together with the
        /// converter offset, to scale the volume.
        /// </summary>
        protected internal int inputVolumePulse;
        /// <summary>
        /// Pulse the count is stored and shown with. It is one above inputVolumePulse when x10 is
        /// on and room is left. A value of -1 means no pulse is known, and then Volume and the
        /// update handlers stop early.
        /// </summary>
        protected internal int inputPulse;
        /// <summary>
        /// delegate pour les listenrers
        /// </summary>
        private ReceivedVolume listeners;
        /// <summary>
        /// Indique que la référence pour les PulseX10 a été changé
        /// </summary>
        private bool currentPulseX10;
        #endregion

        #region Properties 
        /// <summary>
        /// Gest des param non significatif en reef pour dlg Params pré-appairage
        /// Utilisé dans le cas ou il n'y a pas de pulseX10 (num standard, etc)
        /// </summary>
        public bool PulseX10Activated { get; set; }
        #endregion
        #region Separator Vriable-Fonctions

        /// <summary>
        /// Separteur du buffer du clavier
        /// </summary>
        private static readonly string separatorTxt = string.Empty;
        /// <summary>
        /// Builds the separator set once, when the type is first used. Later culture changes are
        /// not picked up.
        /// </summary>
        static ViewVolumeParameter()
        {
          // Takes only the first character of the culture's currency decimal separator.
          char localSeparator = (char)CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator.ElementAt(0); 
          if (!separatorTxt.Contains(localSeparator))
          {
            // separatorTxt starts empty, so after this it holds just that one character.
            separatorTxt += localSeparator;
          }
        }
        #endregion
                 // ########################### Nb Chiffres apres la virgule #####################################
        #region Variables
        /// <summary>
        /// Nb de chiffres dans un volume
        /// </summary>
        private const int nbrDigits = 8;
        /// <summary>
        /// Max volume Allowed
        /// </summary>
        private const int maxIndex = 99999999;
        #endregion

        //######################################  Constructeur ###################################
        #region Constructors
        /// <summary>
        /// Constructeur
        /// </summary>
        /// <param name="param">Parametre affiché</param>
        /// <param name="pulse">La valeur du pulse</param>
        /// <param name="pulseX10">Est ce que c'est un pulse X10 ?</param>
        /// <param name="module"></param>
        public ViewVolumeParameter(DataParameter param, ViewDataParameter pulse, ViewDataParameter pulseX10, EnumModuleCom module) : base(param)
        {
            // Either parameter may be null as far as Init and Dispose are concerned, but most
            // other methods dereference them without checking.
            paramPulse = pulse;
            paramPulseX10 = pulseX10;
            volumeConverter = VolumeConverter.Converter(module);
            // Subscribes the handlers and turns PulseX10Activated on, so x10 is honoured unless a
            // caller clears it afterwards.
            Init();
        }
        #endregion
        
        /// <summary>
        /// Raises the guard so parameter events are ignored until Updated reloads from the stored
        /// values and clears it again.
        /// </summary>
        public void Updating()
        {
            internalUpdate = true;
        }
        public void Updated()
        {
            UpdateFromParamValue();
        }
        /// <summary>
        /// Reads the stored Value of each parameter and reports it with update false.
        /// </summary>
        public void UpdateFromParamValue()
        {
            FromParam(false);
        }
        /// <summary>
        /// Reads the pending Update or Current of each parameter and reports it with update true.
        /// </summary>
        public void FromParamUpdate()
        {
            FromParam(true);
        }
        public void FromParam(bool update)
        {
            // Any parse or conversion failure is logged at debug level and swallowed, so listeners
            // then receive nothing for this call.
            try
            {
                internalUpdate = true;
                // The guard is set before the reads, so any events raised while decoding are
                // ignored.
                inputVolumePulse = int.Parse(update ? paramPulse.Current : paramPulse.Value);
                bool pulseX10 = false;
                if (PulseX10Activated)
                {
                  // The x10 flag is read only when x10 is activated; otherwise the pulse is used
                  // as it is.
                  pulseX10= BoolToString.Convert(update ? paramPulseX10.Current : paramPulseX10.Value);
                }
                // The x10 step is taken back out of the pulse and put into the count instead. For
                // example, pulse 3 with x10 gives offset 2, and a stored count of 1234 becomes
                // 12340 before conversion.
                int offset = pulseX10 ? inputVolumePulse - 1 : inputVolumePulse;
                int intVolume = int.Parse(update ? Update : Value);
                if (pulseX10)
                {
                    intVolume = intVolume * 10;
                }
                string volume = volumeConverter.Convert(intVolume, offset);
                inputVolume = decimal.Parse(volume);
                SendVolume(volume, update);
            }
            catch (Exception ex)
            {
                Log(Logger.Level.Debug, string.Format("UpdateFromValue Exception [{0}]", ex.Message));
            }
            finally
            {
                // The guard is always cleared on exit, whatever its value was on entry.
                internalUpdate = false;
            }
        }

        /// <summary>
        ///  Entre dans une valeur du Volume
        /// </summary>
        /// <param name="value">Valeur à entrer</param>
        public bool Input(string value)
        {
            // A value arriving while the class is writing its own parameters is accepted without
            // being processed.
            if (internalUpdate)
            {
                return true;
            }
            try
            {
                if (!Validate(value))
                {
                    return false;
                }
                // An empty entry counts as volume zero. Parsing uses the current culture.
                inputVolume = string.IsNullOrEmpty(value) ? decimal.Zero : decimal.Parse(value); 
                inputVolumePulse = volumeConverter.PulseValueFromVolume(value);
                // Can throw ApplicationException when the count needs more than eight digits. The
                // catch below turns that into a false result.
                UpdateFromInput();
                SendVolume(Volume(), true);
                return true;
            }
            catch (Exception ex)
            {
                Log(Logger.Level.Debug,string.Format("Input Exception [{0}]",ex.Message));
            }
            return false;
        }

        /// <summary>
        /// Met à jour les pulses / Params
        /// </summary>
        /// <exception cref="ApplicationException">Exception levée si on a une erreur d'overflow dans la conversion</exception>
        private void UpdateFromInput()
        {
            // The pulse that will be stored starts as the pulse the entry needs, and gains one x10
            // step when there is room under the converter's maximum.
            inputPulse = inputVolumePulse;
            if (IsPulseX10())
            {
                if (inputPulse < volumeConverter.MaxPulseValue)
                {
                    inputPulse ++;
                }
            }
            // The count is worked out before anything is written, so an overflow throws before
            // either parameter changes. The pulse is then pushed before the volume.
            int intVolume = VolumeInPulse();
            UpdateTry(UpdatePulse, inputPulse, "Input Volume");
            UpdateTry(UpdateVolume, intVolume, "Input Volume");
        }

        /// <summary>
        /// Valide la valeur du parametre
        /// </summary>
        /// <param name="value">Valeur entrée</param>
        /// <returns></returns>
        public bool Validate(string value)
        {
            bool retVal = ValidateInternal(value);
            if (!retVal)
            {
                // A rejected value also clears the pending flag of this parameter.
                ToUpdate = false;
            }
            IsInError = !retVal;                                                  
            return retVal;
        }

        private bool ValidateInternal(string value)
        {
            // An empty entry is valid. Input then treats it as zero.
            if (string.IsNullOrEmpty(value))
            {
                return true;
            }
            try
            {
                for (int i = 0; i < value.Length; i++)
                {
                    if (value[i] == ' ')
                    {
                        value.Remove(i);
                    }
                }

                // The entry is parsed, converted back to a count at the pulse it needs, and then
                // checked against the eight digit range. Any parse failure makes it invalid.
                decimal decVolume = decimal.Parse(value);
                int pulse = volumeConverter.PulseValueFromVolume(value);
                int volume = int.Parse(volumeConverter.ConvertBack(Convert.ToDouble(decVolume),pulse));
                if (IsPulseX10())
                {
                    // With x10 on, the stored count carries one extra digit, so that digit is
                    // dropped before the range check.
                    volume = volume / 10;
                }
                // Accepts counts from 0 up to maxIndex, which is 99999999.
                return ( 0 <= volume && volume <= maxIndex);
            }
            catch (Exception ex)
            {
                Log(Logger.Level.Debug,string.Format("Validate Exception {0} ", ex.Message));                     
                return false;
            }
        }

        /// <summary>
        /// Le caractere elem est il un separteur ?
        /// </summary>
        /// <param name="elem">Caractere à tester</param>
        /// <returns></returns>
        public static bool IsSeparator(char elem)
        {
            // Compares only with the culture separator captured in the static constructor.
            return separatorTxt.Contains(elem);
        }

        /// <summary>
        /// Ajoute un listerner quand le volume est mis ajour
        /// </summary>
        /// <param name="listener"> le listener a ajouter</param>
        public void AddListener(ReceivedVolume listener)
        {
            // Listeners are combined into one multicast delegate, so a listener added twice is
            // called twice.
            listeners += listener;
        }

        /// <summary>
        /// Supprimer un listener quand le volume est mis ajour.
        /// </summary>
        /// <param name="listener">Le listener a supprimer</param>
        public void RemoveListener(ReceivedVolume listener)
        {
            if (listeners != null)
            {
                listeners -= listener;
            }
        }

        /// <summary>
        /// Uses the parameter's own ToUpdate flag to decide whether listeners are told the value is
        /// pending or stored.
        /// </summary>
        internal void SendVolume(string value)
        {
            SendVolume(value, ToUpdate);
        }
        /// <summary>
        /// Envoyer la valeur du volume à tous les listeners
        /// </summary>
        internal void SendVolume(string value, bool update)
        {
            if (listeners != null)
            {
                // Listeners are called in the order they were added. An exception from one of them
                // propagates to the caller.
                listeners(value, update);                
            }
        }
        /// <summary>
        /// Donne le volume entré par l'utilisateur
        /// </summary>
        /// <returns></returns>
        public string Volume()
        {
            // With no known pulse there is nothing to show, so the result is empty rather than a
            // number.
            if (inputPulse < 0)
            {
                return string.Empty;
            }
            if (Math.Abs(inputVolume) <= EPSILON)
            {
                // Snaps tiny residues to an exact zero so they do not show up as a value.
                inputVolume = new decimal();
            }
            if (IsPulseX10())
            {
                // With x10 on, the count is widened by ten and the pulse lowered by one. This is
                // the same form FromParam decodes.
                return VolumePulseX10();
            }
            int intVolume = VolumeInPulse();
            return volumeConverter.Convert(intVolume, inputPulse);  
        }

        /// <summary>
        /// Tester la relation entre le volume
        /// et le new value du paramètre
        /// Mettre la value à null
        /// </summary>
        public void ResetUpdate()
        {
            // The previous guard value is kept so that this call can be nested inside another
            // internal update without clearing it.
            bool cachedInternalUpdate = internalUpdate;
            internalUpdate = true;
            ToUpdate = false;
            // Clears the pending values of the volume, the x10 parameter and the pulse parameter
            // while the guard is up, so no handler reacts to the clearing.
            Update = null;
            paramPulseX10.ToUpdate = false;
            paramPulseX10.Update = null;
            paramPulse.ToUpdate = false;
            paramPulse.Update = null;
            internalUpdate = cachedInternalUpdate;
        }

        /// <summary>
        /// Remet le volume à zéro en conservant le pulse
        /// </summary>
        public bool VolumeZeroFormatWithPulse()
        {
            if (internalUpdate)
            {
                return true;
            }
            try
            {
                // Only the volume is zeroed. The pending pulse change is discarded and the stored
                // pulse is kept.
                inputVolume = new decimal();
                paramPulse.ToUpdate = false;
                paramPulse.Update = null;
                inputVolumePulse = int.Parse(paramPulse.Value);
                // If the committed pulse already includes the x10 step, the step is removed
                // before UpdateFromInput works the pulse out again.
                if (BoolToString.Convert(paramPulseX10.Value))
                {
                    inputVolumePulse--;
                }
                // Pushes the stored pulse and a zero count back into the parameters, then reports
                // the zero volume as pending.
                UpdateFromInput();
                SendVolume(Volume(), true);
                return true;
            }
            catch (Exception ex)
            {
                Log(Logger.Level.Debug,string.Format("FormatUpdate Exception [{0}]", ex.Message));
            }
            return false;
        }

        internal string VolumePulseX10()
        {
            // The x10 form needs a pulse of at least one, because one step is subtracted from it.
            if (inputPulse <= 0)
            {
                return string.Empty;
            }
            int intVolume = VolumeInPulse();
            // For example, a count of 1234 at pulse 3 is passed as 12340 with pulse 2.
            return volumeConverter.Convert(intVolume * 10, inputPulse - 1);  
        }

        internal int VolumeInPulse()
        {
            try
            {
                int offset = volumeConverter.ComputeOffset;
                // The two powers together give 10 to the power of the converter offset minus
                // inputPulse. For example, offset 3 and inputPulse 1 give a factor of 100.
                decimal multiplicator = (decimal)(Math.Pow(10, offset - inputVolumePulse) * Math.Pow(10, inputVolumePulse - inputPulse));
                // With that factor of 100, a volume of 12.345 becomes 1234.5, and the cast below
                // truncates it to 1234.
                decimal intVolume = (inputVolume * multiplicator);
                decimal max = (decimal)Math.Pow(10, nbrDigits);
                // Counts with more than eight digits are refused. The catch below turns this, and
                // any conversion failure, into an ApplicationException with the resource message.
                if (intVolume >= max)
                {
                    throw new OverflowException();
                }
                return (int)intVolume;
            }
            catch (Exception ex)
            {
                Log(Logger.Level.Debug,"VolumeInPulse " + ex.Message);
                throw new ApplicationException(ResxErrors.ErrVolumeValueTooBig);
            }
        }
 
        internal void InputPulse()
        {
            try
            {
                // An empty pulse becomes -1, which the callers treat as no pulse known.
                inputPulse = string.IsNullOrEmpty(paramPulse.Current) ? -1 :  int.Parse(paramPulse.Current);
                if (inputPulse == -1)
                {
                    return;
                }
                // x10 cannot be shown at pulse 0, because VolumePulseX10 returns empty there.
                // Reaching pulse 0 therefore turns x10 off in the parameter as well.
                if (inputPulse == 0 && currentPulseX10)
                {
                    currentPulseX10 = false;
                    UpdateX10(currentPulseX10);
                }
                // When a volume is already known, it is kept and its count is worked out again at
                // the new pulse, so the shown volume stays the same while the stored count
                // changes.
                if (inputVolume != decimal.Zero)
                {
                    int intVolume = VolumeInPulse();
                    UpdateTry(UpdateVolume, intVolume, "Input Volume");
                }
            }
            catch (Exception ex)
            {
                Log(Logger.Level.Debug,string.Format("InputPulse exception [{0}]", ex.Message));
                // Exceptions are logged and then rethrown to the event handler that called this
                // method.
                throw;
            }
        }
        
	    internal void ParamToInputVolume()
        {
            try
            {
                // The x10 state is recorded before InputPulse runs, because InputPulse may switch
                // it off at pulse 0.
                currentPulseX10 = IsPulseX10();
                // InputPulse still sees the previous inputVolume, so it may rewrite the count
                // before the stored value is decoded below.
                InputPulse();
                inputVolumePulse = inputPulse;
                if (inputPulse < 0)
                {
                    return;
                }
                // At pulse 7 or above, no x10 step is added.
                if (inputPulse < MAX_PULSE && IsPulseX10())
                {
                    inputVolumePulse++; 
                }
                // The volume is zeroed first, so a failed conversion leaves zero rather than the
                // previous volume.
                inputVolume = new decimal();
                string volume = volumeConverter.Convert(Current, inputPulse);
                // Only a decimal point is allowed. Signs and group separators are rejected.
                inputVolume = Decimal.Parse(volume, NumberStyles.AllowDecimalPoint);
            }
            catch (Exception ex)
            {
                Log(Logger.Level.Debug,string.Format("ParamToInputVolume exception [{0}]", ex.Message));
                throw;
            }
        }

        internal bool IsPulseX10()
        {
          // When x10 is not activated, the flag is ignored and no x10 step is ever applied.
          if (!PulseX10Activated)  // Gest param non significatif en reef pour dlg Params pré-appairage 
            { return false; }
            try
            {
                return BoolToString.Convert(paramPulseX10.Current);                
            }
            catch (Exception ex)
            {
                Log(Logger.Level.Debug, string.Format("IsPulseX10 exception [{0}]", ex.Message));
                throw;
            }
        }

        /// <summary>
        /// On PropertyChanged (EDM, NumClient)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        protected internal virtual void ParamOnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (internalUpdate)
            {
                return;
            }
            // Changes from the x10 parameter go to their own path, whichever property changed.
            if (paramPulseX10 != null && paramPulseX10.Equals(sender))
            {
                PropertyChangedPulseX10(sender, args);
                return;
            }
            // A change of Value from this parameter or from the pulse goes to the value path. Any
            // other property goes to the update path, which filters further.
            if (string.CompareOrdinal(args.PropertyName, NameOf<ViewDataParameter>.Property(model => model.Value)) == 0)
            {
                PropertyChangedValue(sender, args);
                return;
            }
            PropertyChangedUpdate(sender, args);
        }
        protected virtual void PropertyChangedUpdate(object sender, PropertyChangedEventArgs args)
        {
            // Only changes of the Update property are handled. For the volume parameter itself,
            // this only re-sends the volume worked out from the fields.
            if (internalUpdate || string.CompareOrdinal(args.PropertyName, NameOf<ViewDataParameter>.Property(model => model.Update)) != 0)
            {
                return;
            }
            if (paramPulse.Equals(sender))
            {
                InputPulse();
            }         
            if (inputPulse == -1)
            {
                return;
            }
            // Reports the volume as pending.
            SendVolume(Volume(), true);
        }
        protected virtual void PropertyChangedValue(object sender, PropertyChangedEventArgs args)
        {
            if (internalUpdate || string.CompareOrdinal(args.PropertyName, NameOf<ViewDataParameter>.Property(model => model.Value)) != 0)
            {
                return;
            } 
            if (paramPulse.Equals(sender))
            {
                InputPulse();
            }         
            // Clearing the stored volume resets the volume fields before the early return below.
            if (Equals(sender) && string.IsNullOrEmpty(Current))
            {
              ResetVolume();
            }
            if (inputPulse == -1 || string.IsNullOrEmpty(Current))
            {
                return;
            }
            if (Equals(sender))
            {
                // A new stored volume is decoded into the fields. A pulse change only rescales the
                // count through InputPulse.
                ParamToInputVolume();                
            }                     
            // Reports the volume as stored.
            SendVolume(Volume(), false);
        }

        protected internal void ResetVolume()
        {
            // Leaves the pulse known, at 0, with a zero volume. Reset then sets inputPulse to -1
            // to mark it as unknown.
            inputVolume = new decimal();
            inputVolumePulse = -1;
            inputPulse = 0;
            inputVolumePulse = 0;
        }

        public override void Reset()
        {
            base.Reset();
            ResetVolume();
            // With inputPulse at -1, Volume returns empty until a pulse is read again.
            inputPulse = -1;
            // Listeners receive null twice, once for the stored value and once for the pending
            // value.
            SendVolume(null, false);
            SendVolume(null, true);
        }
        protected virtual void PropertyChangedPulseX10(object sender, PropertyChangedEventArgs args)
        {
            if (internalUpdate)
            {
                return;
            }
            if (string.CompareOrdinal(args.PropertyName, NameOf<ViewDataParameter>.Property(model => model.Value)) == 0)
            {
                PropertyChangedPulseX10Value(sender, args);
                return;
            }
            PropertyChangedPulseX10Update(sender, args);
        }
        protected virtual void PropertyChangedPulseX10Value(object sender, PropertyChangedEventArgs args)
        {
            try
            {          
                currentPulseX10 = BoolToString.Convert(paramPulseX10.Current);
                // Nothing is rescaled when there is no volume or no known pulse. Only the recorded
                // x10 state changes.
                if (inputVolume <= EPSILON || inputVolumePulse < 0 || inputPulse < 0)
                {
                    return;
                }
                // Stored x10 changes only shift inputPulse and report the result; they do not
                // write the parameters back.
                ChangedPulseX10Update(false);
            }
            catch (Exception ex)
            {
                Log(Logger.Level.Debug,string.Format("PropertyChangedPulseX10Value [{0}]", ex.Message));
                throw;
            }
       }
        protected virtual void PropertyChangedPulseX10Update(object sender, PropertyChangedEventArgs args)
        {
            // Turning x10 on at pulse 7 would need pulse 8. All pending changes are discarded and
            // a ParameterException is thrown to the caller.
            if (BoolToString.Convert(paramPulseX10.Current) && inputPulse == 7)
            {
                if (paramPulseX10 != null && paramPulseX10.ToUpdate)
                {
                    paramPulseX10.ToUpdate = false;
                    paramPulseX10.Update = string.Empty;
                    // inputPulse becomes -1 only when the x10 parameter had a pending change.
                    inputPulse = -1;
                }
                if (paramPulse != null && paramPulse.ToUpdate)
                {
                    paramPulse.ToUpdate = false;
                    paramPulse.Update = string.Empty;
                }
                if (ToUpdate)
                {
                    ToUpdate = false;
                    Update = string.Empty;
                }
                throw new ParameterException("PropertyChangedPulseX10Update", ResxStrings.VolumeParameters);
            }
            try
            {
                // The recorded state already matches, so the event repeats a change that was
                // already handled.
                if (currentPulseX10 == BoolToString.Convert(paramPulseX10.Current))
                {
                    return;
                }                              
                // Flips the recorded x10 state, which now matches the parameter.
                currentPulseX10 =! currentPulseX10;         
                if (inputVolume <= EPSILON || inputVolumePulse < 0 || inputPulse < 0)
                {
                    return;
                }
                ChangedPulseX10Update();
            }
            catch (Exception ex)
            {
                Log(Logger.Level.Debug,string.Format("PropertyChangedPulseX10Update [{0}]", ex.Message));
                throw;
            }
        }

        private void ChangedPulseX10Update(bool updateParam = true)
        {
            // At pulse 7 with x10 on, the pulse cannot be raised, so nothing is changed or
            // reported.
            if (currentPulseX10 && inputPulse == 7)
            {
                return;
            }
            if (currentPulseX10 && inputPulse < 7)
            {
                // Turning x10 on raises the pulse by one step, for example 2 becomes 3. Turning it
                // off lowers the pulse by one, but never below 0.
                inputPulse++;
            } else if(!currentPulseX10 && inputPulse > 0)
            {
                inputPulse--;
            }
            if (updateParam)
            {
                UpdateParam();                
            }
            // Reports with the parameter's ToUpdate flag, so the result is marked pending or
            // stored to match the volume parameter.
            SendVolume(Volume());
        }

        private void UpdateParam()
        {
            // The count is computed before the pulse is written, so an overflow leaves both
            // parameters unchanged.
            int intVolume = VolumeInPulse();
            UpdateTry(UpdatePulse, inputPulse, "ChangedPulseX10Update");
            UpdateTry(UpdateVolume, intVolume, "ChangedPulseX10Update");
        }

        protected internal void UpdateX10(bool activate)
        {
            // The flag is written with the invariant culture. The pulse and count below use the
            // current culture.
            paramPulseX10.SendUpdate(activate.ToString(CultureInfo.InvariantCulture));
        }

        protected internal void UpdatePulse(int pulse)
        {
            paramPulse.SendUpdate(pulse.ToString(CultureInfo.CurrentCulture));            
        }

        protected internal void UpdateVolume(int nbrPulses)
        {
            SendUpdate(nbrPulses.ToString(CultureInfo.CurrentCulture));                    
        }


        protected internal void Init()
        {
            // Every subscription goes to the same handler, which tells the three parameters apart
            // by sender.
            PropertyChanged += ParamOnPropertyChanged;
            if (paramPulse != null)
            {
                paramPulse.PropertyChanged += ParamOnPropertyChanged;
            }
            if (paramPulseX10 != null)
            {
                paramPulseX10.PropertyChanged += ParamOnPropertyChanged;
            }
            // x10 is honoured by default. Callers handling devices without x10 set this property
            // to false after construction.
            PulseX10Activated = true;
        }

       public void Dispose()
        {
            // Removes the same three subscriptions that Init added.
            PropertyChanged -= ParamOnPropertyChanged;
            if (paramPulse != null)
            {
                paramPulse.PropertyChanged -= ParamOnPropertyChanged;
            }
            if (paramPulseX10 != null)
            {
                paramPulseX10.PropertyChanged -= ParamOnPropertyChanged;
            }
        }

        /// <summary>
        /// Single-argument command that UpdateTry runs under the internalUpdate guard.
        /// </summary>
        public delegate void Cmd<in TCmd>(TCmd arg);

        private static void Log(Logger.Level level, string msg)
        {
            // Logging is skipped silently when no logger instance exists.
            if (Logger.Instance == null)
            {
                return;
            }
            Logger.Instance.Log(Logger.Module.Gui, level, "ViewVolumeParameter - " + msg);
        }

        protected void UpdateTry<TCmd>(Cmd<TCmd> cmd, TCmd arg, string name)
        {
            try
            {
                // Raises the guard so that PropertyChanged events caused by cmd are ignored by
                // this class's handlers.
                internalUpdate = true;
                cmd(arg);
            }
            catch(Exception ex)
            {
                    Log(Logger.Level.Debug,string.Format("{0} exception {1}", name, ex.Message));
                    // The failure is logged with the caller's name and rethrown unchanged.
                    throw;
            }
            finally
            {
                   // The guard ends at false even when it was raised before this call.
                   internalUpdate = false;
            }
        }
        /// <summary>
        /// Receives the formatted volume, or null after Reset, and whether it is a pending update
        /// (true) or the stored value (false).
        /// </summary>
        public delegate void ReceivedVolume(string volume, bool update);

    }
}
