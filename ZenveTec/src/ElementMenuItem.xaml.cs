/*
 * Shows the library's entries as a list that narrows as the library's filter or search text
 * changes, and loads an entry when one is picked. The control binds to its first LibraryElement
 * data context, re-filters the list's default view on each "Filter" or "TextSearch" change, and
 * tells the library which entry is left when exactly one matches. The owner must call
 * StopListeningForLibraryPropertyChanged to detach from the library.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ActiproSoftware.Windows.Controls;

namespace ZenveTec
{
	/// <summary>
	/// Interaction logic for ElementMenuItem.xaml
	/// </summary>
	public partial class ElementMenuItem : UserControl, IListenForLibraryPropertyChanged
	{
		public ElementMenuItem()
		{
			InitializeComponent();
			DataContextChanged += new DependencyPropertyChangedEventHandler(ElementMenuItem_DataContextChanged);
			LayoutUpdated += new EventHandler(ElementMenuItem_LayoutUpdated);
		}

		private LibraryElement Library
		{
			get;
			set;
		}

		/// <summary>
		/// A new delegate for the same method and target removes the subscription made when the
		/// data context was bound.
		/// </summary>
		public void StopListeningForLibraryPropertyChanged()
		{
			if (null != Library)
			{
				Library.PropertyChanged -= new PropertyChangedEventHandler(Library_PropertyChanged);
			}
		}

		private void ElementMenuItem_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Unhooks itself, so only the first data context is bound; it is expected to be a
			// LibraryElement.
			DataContextChanged -= new DependencyPropertyChangedEventHandler(ElementMenuItem_DataContextChanged);
			Library = DataContext as LibraryElement;
			Library.PropertyChanged += new PropertyChangedEventHandler(Library_PropertyChanged);

			Library.TextSearch = "";
		}

		private void ElementMenuItem_LayoutUpdated(object sender, EventArgs e)
		{
			// Runs on every layout pass until the list has an items source, and so a default view,
			// to filter; it then unhooks.
			if (RefreshView())
			{
				LayoutUpdated -= new EventHandler(ElementMenuItem_LayoutUpdated);
			}
		}

		private void Library_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "Filter":
				case "TextSearch":
					RefreshView();
					break;
			}
		}

		private bool RefreshView()
		{
			// GetDefaultView returns null while the list has no ItemsSource; the filter is
			// installed once and kept for later refreshes.
			var view = System.Windows.Data.CollectionViewSource.GetDefaultView(this.view.ItemsSource);

			if (null != view)
			{
				if (null == view.Filter)
				{
					view.Filter = new Predicate<object>(UserFilter);
				}

				view.Refresh();

				var results = view.Cast<KeyValuePair<string, System.Windows.Media.ImageSource>>();

				// A search leaving one entry reports that entry as the filtered element; none or
				// several report null.
				if (1 == results.Count())
				{
					Library.SetFilteredElement(results.First());
				}
				else
				{
					Library.SetFilteredElement(null);
				}
			}

			return (view != null);
		}

		private bool UserFilter(object item)
		{
			return LibraryElement.FilterElement(Library, item);
		}

		private void view_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Loads only when exactly one item was newly selected and the command accepts it.
			if (e.AddedItems.Count == 1 && Library.LoadLibraryElement.CanExecute(e.AddedItems[0])) Library.LoadLibraryElement.Execute(e.AddedItems[0]);
		}
	}
}
