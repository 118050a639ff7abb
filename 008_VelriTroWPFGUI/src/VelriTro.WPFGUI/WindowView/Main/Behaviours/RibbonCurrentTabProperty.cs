using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Fluent;
using WelmeLio.Core.Common;

namespace VelriTro.WPFGUI.WindowView.Main.Behaviours
{
	public static class RibbonCurrentTabProperty
	{
		public static readonly DependencyProperty SyncCurrentTabIndexProperty =
			DependencyProperty.RegisterAttached("SyncCurrentTabIndex", typeof (bool),
			                                    typeof (RibbonCurrentTabProperty),
			                                    new UIPropertyMetadata(false, OnSyncCurrentTabIndexChanged));

		//The handlers attached to a ribbon, so that detaching removes those same handlers.
		private static readonly DependencyProperty SyncHandlersProperty =
			DependencyProperty.RegisterAttached("SyncHandlers", typeof (object[]), typeof (RibbonCurrentTabProperty));

		//Must define get and set for this to work properly
		public static bool GetSyncCurrentTabIndex(Ribbon ribbon)
		{
			return (bool) ribbon.GetValue(SyncCurrentTabIndexProperty);
		}

		public static void SetSyncCurrentTabIndex(Ribbon ribbon, bool value)
		{
			ribbon.SetValue(SyncCurrentTabIndexProperty, value);
		}

		private static void OnSyncCurrentTabIndexChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs e)
		{
			//Simple checks to weed out invalid objects.
			var ribbon = depObj as Ribbon;
			if(ribbon == null)
			{
				return;
			}

			if(!(e.NewValue is bool))
			{
				return;
			}

			//Use the control's DataContext as the view model.
			var vm =  ribbon.DataContext as WindowMainModel;

			//This handles the user changing the RibbonTabControl's SelectedIndex.
			var tabChangeHandler = new SelectionChangedEventHandler((sender, args) =>
			{
                var sendRibbon = sender as Ribbon;
                if (sendRibbon != null && vm != null)
                {
                    vm.CurrentCommandTab = sendRibbon.SelectedTabIndex;
                }
			});

			//Handles the scenario where you inject a new value into the viewmodel - update the view.
			var vmChangeHandler = new PropertyChangedEventHandler((sender, args) =>
			{
                if (vm != null && args.PropertyName == "CurrentCommandTab")
                {
                    ribbon.SelectedTabIndex = vm.CurrentCommandTab;
                }
			});

			if((bool) e.NewValue)
			{
				//They're attaching the property.
				ribbon.SetValue(SyncHandlersProperty, new object[] { tabChangeHandler, vmChangeHandler, vm });
				ribbon.SelectedTabChanged += tabChangeHandler;

				//Propagate events if the ViewModel changes or raises PropertyChange events.
				if(vm != null)
				{
					vm.PropertyChanged += vmChangeHandler;
				}
			}
			else
			{
				//They're detaching the property - clean up the event handlers attached before.
				var attached = (object[]) ribbon.GetValue(SyncHandlersProperty);
				tabChangeHandler = (SelectionChangedEventHandler) attached[0];
				vmChangeHandler = (PropertyChangedEventHandler) attached[1];
				vm = (WindowMainModel) attached[2];
				ribbon.ClearValue(SyncHandlersProperty);
				ribbon.SelectedTabChanged -= tabChangeHandler;
				if(vm != null)
				{
					vm.PropertyChanged -= vmChangeHandler;
				}
			}
		}
	}
}
