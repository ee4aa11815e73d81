/*
 * Lays out parameters as a WPF Grid, one entry per parameter: a caption Label in column 0 and a
 * ParameterControl bound to the parameter in column 2, with a fixed-width spacer column between
 * them and spacer rows between entries. Changing either ItemsSource or LabelsSource runs Init,
 * which clears all rows, columns and children and rebuilds them. Captions come from LabelsSource
 * by position; an empty or missing caption falls back to the parameter's Name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Galrivan.RWCybleTool.Utils;
using static Galrivan.RWCybleTool.Utils.Logger;
using DataParameter = Galrivan.RWCybleTool.Utils.Parameters.DataParameter;
using ViewDataParameter = Galrivan.RWCybleTool.Utils.Parameters.ViewDataParameter;

namespace Galrivan.RWCybleTool.Desktop.Controls.Parameters
{
	internal class GridParametersBox : Grid
	{
		public static readonly DependencyProperty ItemsSourceProperty =
			DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(GridParametersBox),
				new UIPropertyMetadata(null, OnItemsSourceChanged));

		public static readonly DependencyProperty LabelsSourceProperty =
			DependencyProperty.Register("LabelsSource", typeof(IEnumerable), typeof(GridParametersBox),
				new UIPropertyMetadata(null, OnLabelsSourceChanged));

		readonly int marginColumn;
		readonly int marginRow;
		readonly Style titleLabelStyle;
		bool inputChanged;
		IEnumerable<ViewDataParameter> list;
		Dictionary<int, Label> labelsDico;


		/// <summary>
		/// The setter stores the inverse, so setting true makes the getter return false until Init
		/// resets the flag.
		/// </summary>
		public bool ResetInput
		{
			get
			{
				return inputChanged;
			}
			set
			{
				inputChanged = !value;
			}
		}

		public GridParametersBox()
		{
			marginColumn = 5;
			marginRow = 5;
			titleLabelStyle = TryFindResource("TitleLabelStyle") as Style;

		}


		void Init()
		{
			// A null source returns before anything is cleared, so the previous layout stays on
			// screen.
			if (ItemsSource == null)
			{
				return;
			}
			// Any other element type is logged as an error and also leaves the old children in
			// place.
			list = ItemsSource as IEnumerable<ViewDataParameter>;
			if (list == null)
			{
				ErrorInit();
				return;
			}
			labelsDico = new Dictionary<int, Label>();
			ColumnDefinitions.Clear();
			RowDefinitions.Clear();
			Children.Clear();
			// A LabelsSource that is not a sequence of strings becomes null, so every caption
			// falls back to the parameter name.
			var labels = LabelsSource != null ? LabelsSource as IEnumerable<string> : null;

			inputChanged = false;
			var rowCount = list.Count();

			//Defines the rows and column
			ColumnDefinition c1 = new ColumnDefinition { Width = new GridLength(200) };
			ColumnDefinition c2 = new ColumnDefinition { Width = new GridLength(marginColumn) };
			ColumnDefinition c3 = new ColumnDefinition { Width = new GridLength(.6, GridUnitType.Star) };

			ColumnDefinitions.Add(c1);
			ColumnDefinitions.Add(c2);
			ColumnDefinitions.Add(c3);

			// Each entry gets a content row, and every entry except the last also gets a spacer
			// row. For 3 items that makes 5 rows: content, spacer, content, spacer, content.
			var last = rowCount - 1;


			for (int i = 0; i < rowCount; i++)
			{
				AddRowDefinition(i == last);
			}

			int index = 0;
			for (int i = 0; i < rowCount; i++)
			{
				// When labels are given, they must have at least as many entries as ItemsSource,
				// or ElementAt throws.
				Add(ref index, list.ElementAt(i), labels != null ? labels.ElementAt(i) : string.Empty);
			}
		}

		void AddRowDefinition(bool last)
		{
			RowDefinitions.Add(new RowDefinition());
			if (last)
			{
				return;
			}

			RowDefinition r = new RowDefinition { Height = new GridLength(marginRow) };
			RowDefinitions.Add(r);
		}

		void Add(ref int index, DataParameter elem, string name = null)
		{
			Label l = new Label { Content = (string.IsNullOrEmpty(name) ? elem.Name : name) };
			// Dictionary.Add throws on a repeated Id, so each parameter Id must be unique within
			// the source.
			labelsDico.Add(elem.Id, l);
			if (titleLabelStyle != null)
			{
				l.Style = titleLabelStyle;
			}
			Children.Add(l);
			SetColumn(l, 0);
			SetRow(l, index);
			ParameterControl pc = new ParameterControl
			{
				Dlg = true,
				DataContext = elem
			};
			Children.Add(pc);
			SetColumn(pc, 2);
			SetRow(pc, index);
			// Stepping by 2 skips the spacer row, placing entries on rows 0, 2, 4 and so on.
			index += 2;
		}

		#region Properties

		public IEnumerable ItemsSource
		{
			get { return (IEnumerable)GetValue(ItemsSourceProperty); }
			set { SetValue(ItemsSourceProperty, value); }
		}

		static void OnItemsSourceChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			GridParametersBox source = o as GridParametersBox;
			if (source != null)
			{
				source.ItemsSourceChanged();
			}
		}

		void ItemsSourceChanged()
		{
			Init();
		}

		public IEnumerable LabelsSource
		{
			get { return (IEnumerable)GetValue(LabelsSourceProperty); }
			set { SetValue(LabelsSourceProperty, value); }
		}

		static void OnLabelsSourceChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			GridParametersBox source = o as GridParametersBox;
			if (source != null)
			{
				// A labels change takes the same full-rebuild path as an items change.
				source.ItemsSourceChanged();
			}
		}

		#endregion

		#region Logs

		static void ErrorInit()
		{
			Log(Level.Error, "data list is wrong type !");
		}

		static void Log(Level level, string msg)
		{
			// The class name is prefixed so these entries can be told apart in the shared log.
			Logger.Instance.Log(Module.MMB, level, "GridParametersBox - " + msg);
		}

		#endregion
	}
}
