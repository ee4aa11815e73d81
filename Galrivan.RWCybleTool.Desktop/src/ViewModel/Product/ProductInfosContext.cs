using Galrivan.Mcn.Utils;
using Galrivan.RWCybleTool.Desktop.Helpers;
using Galrivan.RWCybleTool.Desktop.Model;
using Galrivan.RWCybleTool.Manager.Utils;
using Galrivan.RWCybleTool.Manager.Utils.Frames.Data;
using Galrivan.RWCybleTool.Manager.Utils.Resources;
using Galrivan.RWCybleTool.Utils;
using Galrivan.RWCybleTool.Utils.Cyble;
using Galrivan.RWCybleTool.Utils.Frames.Builder.Information;
using Galrivan.RWCybleTool.Utils.Product;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using UtilsFrameManager = Galrivan.RWCybleTool.Utils.Frames.FrameManager;

namespace Galrivan.RWCybleTool.Desktop.ViewModel.Product
{
	/// <summary>
	/// The product informations context data
	/// 
	/// </summary>
	internal class ProductInfosContext : INotifyPropertyChanged
	{
		/// <summary>
		/// Gets all the info id.
		/// </summary>
		/// <value>The infos.</value>
		public IList<CybleData> InfoValueList { get; private set; }

		/// <summary>
		/// Gets the miu.
		/// </summary>
		/// <value>The miu.</value>
		public ICyble Miu { get; private set; }

		/// <summary>
		/// Gets the infos.
		/// </summary>
		/// <value>The infos.</value>
		public IList<int> InfoList
		{
			get { return infos; }
		}

		/// <summary>
		/// Statics dictionary data.
		/// </summary>
		private IDataDictionary dictionary;

		/// <summary>
		/// Register the infos value to dispaly
		/// </summary>
		private readonly List<int> infos;

		/// <summary>
		/// The product that is currently proceed.
		/// </summary>
		private ProductType product;

		/// <summary>
		/// The norm that is currently proceed.
		/// </summary>
		private UtilsFrameManager.Norm norm;

		/// <summary>
		/// Occurs when a property value changes.
		/// </summary>
		/// <filterpriority>2</filterpriority>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Initializes a new instance of the <see cref="ProductInfosContext"/> class.
		/// </summary>
		public ProductInfosContext()
		{
			infos = new List<int>();
			// Seeds the id list with the TouchReadOutDigit layout before any module is read.
			// InfoValueList stays empty until Update runs.
			CheckProduct(ProductType.MBusCybleV2, UtilsFrameManager.Norm.Default);
			InfoValueList = new ObservableCollection<CybleData>();
		}

		/// <summary>
		/// Updates infos list.
		/// </summary>
		/// <param name="miu">The miu.</param>
		internal void UpdateInfoList(ICyble miu)
		{
			TaskHelper.StartTaskForCom(ResxStrings.ReadingMessage, () => TryUpdateInfoList(miu), null, true);
		}

		/// <summary>
		/// tries to update infos list.
		/// </summary>
		/// <param name="miu">The miu.</param>
		private void TryUpdateInfoList(ICyble miu)
		{
			// Miu is cleared first, so the view shows no module while the read is running.
			Clear();
			// Runs on the communication task; Miu is only read again once its values are fetched.
			FrameManager.GetInstance().Information(miu.Id);
			// InfoValueList is an ObservableCollection bound to the view, so it is rebuilt on the
			// UI thread rather than on the communication task.
			DispatcherHelper.Dispatch(() => UpdateExternal(miu));
		}

		/// <summary>
		/// Clears this instance.
		/// </summary>
		public void Clear()
		{
			Miu = null;
			FirePropertyChanged(NameOf<ProductInfosContext>.Property(model => model.Miu));
		}

		/// <summary>
		/// Updates from external source
		/// </summary>
		/// <param name="miu">The miu.</param>
		public void UpdateExternal(ICyble miu)
		{
			// Changed is by reference, so rereading the same module object keeps the current
			// dictionary and id list, and only refreshes the values.
			var changed = !ReferenceEquals(Miu, miu);
			Miu = miu;
			Update(changed);
			// The service is stopped only after the values have been copied into InfoValueList.
			FrameManager.GetInstance().StopService();
		}

		/// <summary>
		/// Updates the specified changed.
		/// </summary>
		/// <param name="changed">if set to <c>true</c> [changed].</param>
		private void Update(bool changed = true)
		{
			if (changed)
			{
				// The dictionary must follow the module's product and norm so that the ids resolve
				// to the right names; without a module the default dictionary is used.
				dictionary = Miu != null ? ManagerFactory.DataDictionary(Miu.ProductType, Miu.Norm) : ManagerFactory.DataDictionary();

				if (Miu != null)
				{
					CheckProduct(Miu.ProductType, Miu.Norm);
				}
			}

			InitializeInfosValuesList();
		}

		/// <summary>
		/// Checks the product to display the right informations ui.
		/// </summary>
		/// <param name="pproduct">The pproduct.</param>
		internal void CheckProduct(ProductType pproduct, UtilsFrameManager.Norm pnorm = UtilsFrameManager.Norm.Default)
		{
			// product and norm belong to this instance, so infos is left untouched when the pair
			// matches the last one set here and the id list is already filled.
			if (product == pproduct && norm == pnorm && infos.Count > 0)
			{
				return;
			}

			product = pproduct;
			norm = pnorm;

			// The profile is only used by the default branch.
			var profile = UtilsFactory.GetProduct(product, pnorm);
			// The order in which ids are added is the order of the rows shown.
			infos.Clear();
			switch (product)
			{
				case ProductType.Echodis:
				case ProductType.MinoDt:
					CheckEchodis();
					break;
				case ProductType.CybleSC:
					CheckNamur();
					break;
				case ProductType.MBusCybleV2:
					CheckMBusV2(norm);
					break;
				default:
					CheckDefault(profile);
					break;
			}
		}

		/// <summary>
		/// Checks the default.
		/// </summary>
		/// <param name="profile">The profile.</param>
		private void CheckDefault(IProductProfile profile)
		{
			infos.Add(LongDataId.ManufacturerId.Value());
			infos.Add(LongDataId.SerialNumber.Value());
			infos.Add(LongDataId.MediumType.Value());
			infos.Add(LongDataId.Version.Value());

			// With no profile, only manufacturer, serial number, medium, version, identification
			// and error are listed.
			if ((profile != null) && (profile.MBusType == MBusType.Wired))
			{
				infos.Add(ProductDataId.BaudRate.Value());
				infos.Add(ProductDataId.Address.Value());
			}

			if ((profile != null) && (profile.IsEncrypted))
			{
				infos.Add((int)LongDataId.HeaderStatus);
			}

			infos.Add(ProductDataId.Identification.Value());
			infos.Add(ProductDataId.LongError.Value());
		}

		/// <summary>
		/// Checks the namur.
		/// </summary>
		private void CheckNamur()
		{
			infos.Add(LongDataId.ManufacturerId.Value());
			infos.Add(LongDataId.SerialNumber.Value());
			infos.Add(LongDataId.MediumType.Value());
			infos.Add(LongDataId.Version.Value());
			infos.Add(ProductDataId.BaudRate.Value());
			infos.Add(ProductDataId.Address.Value());
			infos.Add(ProductDataId.Identification.Value());
			infos.Add(ProductDataId.LongError.Value());
		}

		/// <summary>
		/// Checks the echodis.
		/// </summary>
		private void CheckEchodis()
		{
			infos.Add(LongDataId.ManufacturerId.Value());
			infos.Add(LongDataId.SerialNumber.Value());
			infos.Add(LongDataId.MediumType.Value());
			infos.Add(LongDataId.Version.Value());
			infos.Add(ProductDataId.BaudRate.Value());
			infos.Add(ProductDataId.Address.Value());
			infos.Add(ProductDataId.Identification.Value());
			infos.Add(ProductDataId.LongError.Value());
		}

		/// <summary>
		/// Checks the M bus v2.
		/// </summary>
		/// <param name="norm">The norm.</param>
		private void CheckMBusV2(UtilsFrameManager.Norm norm)
		{
			infos.Add(LongDataId.ManufacturerId.Value());
			infos.Add(LongDataId.SerialNumber.Value());
			infos.Add(LongDataId.MediumType.Value());
			infos.Add((int)VersionInfoDataId.OperatingPlatformVersion);
			infos.Add(LongDataId.Version.Value());
			infos.Add(ProductDataId.BaudRate.Value());
			infos.Add(ProductDataId.Address.Value());

			// RadioTx and HeaderStatus are listed for every norm except Wireless.
			if (norm != UtilsFrameManager.Norm.Wireless)
			{
				infos.Add((int)ProductDataIdMBusV2.RadioTx);
				infos.Add((int)LongDataId.HeaderStatus);
			}

			infos.Add(ProductDataId.Identification.Value());
			infos.Add(ProductDataId.LongError.Value());
		}

		/// <summary>
		/// Initializes infos value.
		/// </summary>
		private void InitializeInfosValuesList()
		{
			InfoValueList.Clear();
			foreach (int info in infos)
			{
				var infoName = dictionary.Name(info);
				var data = new CybleData
				{
					ReadData = infoName
				};

				// Without a module, each row keeps its name and shows an empty value.
				object value = Miu == null ? null : Miu.GetDataValue(info);
				data.ValueData = value == null ? string.Empty : Galrivan.RWCybleTool.Utils.Utils.ToString(value);

				InfoValueList.Add(data);
			}
		}

		/// <summary>
		/// Fires the property changed.
		/// </summary>
		/// <param name="name">The name.</param>
		private void FirePropertyChanged(string name)
		{
			if (PropertyChanged == null)
			{
				return;
			}

			PropertyChanged(this, new PropertyChangedEventArgs(name));
		}
	}
}
