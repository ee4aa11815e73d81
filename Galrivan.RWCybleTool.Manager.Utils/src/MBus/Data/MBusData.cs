using System;
using System.Collections.Generic;
using Galrivan.RWCybleTool.Utils.MBus.Data;
using Galrivan.RWCybleTool.Utils.Frames;
using Galrivan.RWCybleTool.Utils.Product;
using Galrivan.RWCybleTool.Utils.Export;

namespace Galrivan.RWCybleTool.Manager.Utils.MBus.Data
{
    #region Objet base pour une donnee

    /// <summary>
    /// Base record for one M-Bus data item: an identifier plus a display name, with the short name
    /// looked up from the identifier once at construction.
    /// </summary>
    public class MBusData
    {
        public MBusDataId Id { get; private set; }
        public String Name { get; private set; }
        public String ShortName { get; private set; }

        public MBusData(MBusDataId id, String name)
        {
            Id = id;
            Name = name;
            // The short name comes from the shared dictionary keyed by id, not from the name
            // argument; it is the tag used by the XML dump.
            ShortName = DataShortNameDictionary.GetInstance().Name(id);
        }

        /// <summary>
        /// Copy constructor: takes the short name already resolved on the source instead of looking
        /// it up again.
        /// </summary>
        public MBusData(MBusData data)
        {
            Id = data.Id;
            Name = data.Name;
            ShortName = data.ShortName;
        }
    }
    #endregion

    #region Objet base pour une donnee executee

    /// <summary>
    /// Data item that carries a command run from the context menu of the data tree on the selected
    /// objects.
    /// </summary>
    public class MBusDataCmd : MBusData
    {
        /// <summary>
        /// Type du delegate en charge d'executer la commande lancee depuis le menu contextuel de l'arborescence des donnees
        /// </summary>
        /// <param name="list">Liste des donnees concernees par la commande</param>
        public delegate void Cmd(IList<IMBusObject> list);

        /// <summary>
        /// Fonction d'execution de la commande associee a la donnee 
        /// </summary>
        public Cmd Execute { get; private set; }

        /// <summary>
        /// Constructeur par defaut
        /// </summary>
        public MBusDataCmd(MBusDataId id, string name, Cmd cmd)
            : base(id, name)
        {
            // The delegate is stored as given, so it may be null and callers must check before
            // invoking Execute.
            Execute = cmd;
        }

        /// <summary>
        /// Constructeur par copie 
        /// </summary>
        public MBusDataCmd(MBusDataCmd data)
            : base(data)
        {
            // The copy shares the same delegate instance as the source.
            Execute = data.Execute;
        }
    }
    #endregion

    #region Interface des donnees MBus

    /// <summary>
    /// Interface definissant les donnees manipulees par l'outils de communication avec les MIU
    /// </summary>
    public interface IMBusObject
    {
        Type ValueType { get; }

        string ValueToString();
        string ToString();
        string ToXml(ProductType product);
    }
    #endregion
    #region Methodes de gestion du format

    /// <summary>
    /// Donnee typee manipulee par l'outils de communication avec les MIU
    /// </summary>
    public class MBusObject<T> : MBusData, IMBusObject, IData
    {
        /// <summary>
        /// Holds the typed value; the protected constructor leaves it at default(T), so derived
        /// types must set it.
        /// </summary>
        protected T value;

        public Object Value { get { return value; } }

        #region IData members

        /// <summary>
        /// Re-exposes the base name to satisfy IData; it hides the base property rather than
        /// overriding it.
        /// </summary>
        public String Name
        {
            get { return base.Name; }
        }

        /// <summary>
        /// Hides the base enum Id with its int value, as IData requires; code typed as MBusData
        /// still sees the enum.
        /// </summary>
        public int Id { get { return (int)base.Id; } }

        /// <summary>
        /// Reports the runtime type of the stored value, not T; throws when the value is null.
        /// </summary>
        public Type ValueType { get { return Value.GetType(); } }
        #endregion

        public MBusObject(MBusData dataId, T value)
            : base(dataId)
        {
            this.value = value;
        }

        protected MBusObject(MBusData dataId)
            : base(dataId)
        {
        }

        public virtual string ValueToString()
        {
            // Throws when the value is null.
            return value.ToString();
        }

        public override string ToString()
        {
            return LineFormat(Name, value.ToString());
        }

        /// <summary>
        /// Items without a name produce no XML at all, so unnamed items never appear in the export.
        /// </summary>
        public String ToXml(ProductType product)
        {
            if (String.IsNullOrEmpty(Name))
            {
                return String.Empty;
            }
            else
            {
                // Tagged by short name rather than display name; throws when the value is null.
                return XmlDumperManager.GetInstance().Dump(ShortName, Value.ToString());
            }
        }

        /// <summary>
        /// Line style depends on the global LineDecorator setting: 1 gives "Label (value)", 3 gives
        /// "Label : value", anything else gives "Label [value]".
        /// </summary>
        protected static String LineFormat(String label, String value)
        {
            switch (Galrivan.RWCybleTool.Utils.Configuration.LineDecorator)
            {
                case 1: return string.Format("{0} ({1})", label, value);
                case 3: return string.Format("{0} : {1}", label, value);
                default: return string.Format("{0} [{1}]", label, value);
            }
        }
    }
    #endregion
}
