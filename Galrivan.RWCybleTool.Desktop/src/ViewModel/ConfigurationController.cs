using Galrivan.RWCybleTool.Utils;
using Galrivan.RWCybleTool.Utils.Cyble;
using System;

namespace Galrivan.RWCybleTool.Desktop.ViewModel
{
    //Classe transportant une opération de mise à jour de configuration.
    public class ConfigurationUpdateContext
    {
        /// <summary>
        /// Each field starts at default(T) with modified false until UpdateStatus sees a different
        /// value.
        /// </summary>
        public ConfigurationParameter<Int32> medium;
        public ConfigurationParameter<Boolean> gazCorrected;
        public ConfigurationParameter<Boolean> gazPulseX10;

        public ConfigurationUpdateContext()
        {
            medium = new ConfigurationParameter<Int32>();
            gazCorrected = new ConfigurationParameter<Boolean>();
            gazPulseX10 = new ConfigurationParameter<Boolean>();
        }
    }

    // Paramètre de configuration, contenant une valeur et une variable booléene pour savoir si la valeur a été modifiée.
    public class ConfigurationParameter<T> where T : IEquatable<T>
    {
        public T value;
        public Boolean modified;

        //L'interface utilisateur à mis la configuration à jour, si la valeur diffère de la valeur précédente, elle est modifiée.
        public void UpdateStatus(T currentValue)
        {
            //Egal, on sort
            if (currentValue.Equals(value)) return;

            //On conserve la nouvelle valeur et l'état modifié (true)
            this.value = currentValue;
            // Modified is never reset here, so once any change is seen it stays true even if the
            // value is later set back to the original.
            this.modified = true;

        }
    }
}
