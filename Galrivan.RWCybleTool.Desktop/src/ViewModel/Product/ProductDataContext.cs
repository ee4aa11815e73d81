using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Galrivan.Mcn.Utils;
using Galrivan.RWCybleTool.Desktop.Helpers;
using Galrivan.RWCybleTool.Manager.Utils.Frames.Data;
using Galrivan.RWCybleTool.Manager.Utils;
using Galrivan.RWCybleTool.Utils.Cyble;
using Galrivan.RWCybleTool.Utils.Frames;
using Galrivan.RWCybleTool.Utils.Product;


namespace Galrivan.RWCybleTool.Desktop.ViewModel.Product
{
	/// <summary>
	/// Every class which want to show dataMiu get from the meter have to derive from this class
	/// </summary>
	internal abstract class ProductDataContext : INotifyPropertyChanged, IDisposable
	{
		#region Properties
	
		private IDataDictionary dictionary;
		private bool isServiceStarted;

		#endregion Properties

		#region Attributes

		public Cyble Miu { get; private set; }
		public IList<CybleData> DataList { get; private set; }

		#endregion Attributes

		#region Events

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion Events

		protected ProductDataContext()
		{
			// Init Observable properties
			DataList = new ObservableCollection<CybleData>();
			
			// The listener is registered in the base constructor, so Viewer can run before a
			// derived constructor has finished.
			StartService();
		}

		public void Dispose()
		{
			StopService();
		}

		/// <summary>
		/// The flag makes repeated Start and Stop calls no-ops, so the listener is never added or
		/// removed twice.
		/// </summary>
		internal void StartService()
		{
			if (isServiceStarted) return;
				
			Model.FrameManager.GetInstance().AddListener(Viewer);
			isServiceStarted = true;
		}

		internal void StopService()
		{
			if (!isServiceStarted) return;
			Model.FrameManager.GetInstance().RemoveListener(Viewer);
			isServiceStarted = false;
		}

		private void Viewer(IFrame frame)
		{
			if (frame.Frame != FrameManager.Frame.Data)
				return;

			var dataFrm = frame as IDataFrame;
			if (dataFrm == null)
				return;

			// ViewerShow is routed through DispatcherHelper, but ViewerEnd below is called
			// directly on the thread that delivered the frame.
			DispatcherHelper.Dispatch(()=>ViewerShow(dataFrm));
			ViewerEnd();
		}

		protected abstract void ViewerShow(IDataFrame frame);
		protected abstract void ViewerEnd();

		protected void Clear()
		{
			Miu = null;
			FirePropertyChanged(NameOf<ProductDataFromListContext>.Property(model => model.Miu));
		}

		public void UpdateExternal(Cyble miu)
		{
			// changed is taken before Miu is replaced. miu must not be null, because its
			// ProductType is read after the assignment.
			bool changed = Miu != miu;
			Miu = miu;
			// This temporary M-Bus specificity is waiting for the M-Bus Slave Management.
			// Programming the address from internal address to another one, the activity frame have an internet address 
			// but the read address is always the internal address.
			if (miu.ProductType == ProductType.MBusWired) return;

			// This future M-Bus product specificity is waiting finalize the response of parameters programming 
			if (miu.ProductType == ProductType.Standalone) return;


			// For the two product types above, Miu is replaced but the dictionary and list are
			// left as they were.
			Update(changed);
		}

		private void Update(bool changed = true)
		{
			// The dictionary is rebuilt only when the meter instance changed. With no meter, a
			// default dictionary is used.
			if (changed)
				dictionary = (Miu != null) ?
					ManagerFactory.DataDictionary(Miu.ProductType, Miu.Norm) :
					ManagerFactory.DataDictionary();

			InitializeDataList();
		}

		protected void InitializeDataList(IEnumerable<IData> list)
		{
			DataList.Clear();
			// Everything has been read, recording it = Unique Key
			// DefaultDirectionalPort is a field where we save information but not read from the meter
			foreach (var data in list)
				if (data.Id != 23 && data.Id != 53)
					DataList.Add(new CybleData(data));
		}

		private void InitializeDataList()
		{
			DataList.Clear();
		}

		/// <summary>
		/// Uses the dictionary built by Update, which must have run first. With addIfNull, a
		/// missing value still adds a row with an empty value. The name falls back to the data's
		/// own Name when the dictionary has none.
		/// </summary>
		private void AddCybleData(int dataCode, bool addIfNull)
		{
			var dataCyble = Miu == null ? null : Miu.GetData(dataCode);
			if (dataCyble == null && !addIfNull) return;

			var value = dictionary.Name(dataCode);
			var data = dataCyble as IData;
			var d = new CybleData
			{
				ReadData = string.IsNullOrEmpty(value) && data != null ? data.Name : value,
				ValueData = dataCyble == null ? string.Empty : dataCyble.ToString(),
			};

			DataList.Add(d);
		}

		protected void FirePropertyChanged(string name)
		{
			if (PropertyChanged == null) return;
			PropertyChanged(this, new PropertyChangedEventArgs(name));
		}
	}
}
