/*
 * Adds an attached property that, when enabled on a Window, hooks Closed. On close it reads the
 * width and height from an AttachmentManagerWindowViewModel DataContext and passes them to
 * WindowService. Values below the window's minimum size are replaced by fixed defaults of 700 by
 * 475. Windows with any other DataContext save nothing.
 */
using teldeRa.AttachmentManager.Services;
using teldeRa.AttachmentManager.ViewModels;
using System;
using System.Windows;

using iwWPFControls;

namespace teldeRa.AttachmentManager.Views.Helpers
{
    public static class WindowClosedBehavior
    {
        public static readonly DependencyProperty EnabledProperty =
            DependencyProperty.RegisterAttached("Enabled", typeof(bool),
                typeof(WindowClosedBehavior), new UIPropertyMetadata(false, OnEnabledChanged));

        public static bool GetEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(EnabledProperty);
        }

        public static void SetEnabled(DependencyObject obj, bool value)
        {
            obj.SetValue(EnabledProperty, value);
        }

        private static void OnEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is Window window))
                return;

            if ((bool)e.NewValue)
            {
                window.Closed += OnClosed;
            }
            else
            {
                window.Closed -= OnClosed;
            }
        }

        private static void OnClosed(object sender, EventArgs e)
        {
            if (!(sender is Window window))
                return;

            if (!(window.DataContext is AttachmentManagerWindowViewModel viewModel))
                return;

            // The defaults are used when the view model's value is smaller than MinWidth or
            // MinHeight. Example: with MinWidth 600, a WindowWidth of 500 stores 700, while 820
            // stores 820.
            var width = 700.0;
            var height = 475.0;

            if (viewModel.WindowWidth >= window.MinWidth)
            {
                width = viewModel.WindowWidth;
            }

            if (viewModel.WindowHeight >= window.MinHeight)
            {
                height = viewModel.WindowHeight;
            }

            // The saved sizes come from the view model and not from the window's actual size, so
            // the view model must keep WindowWidth and WindowHeight current.
            WindowService.UpdateWindowWidth(width);
            WindowService.UpdateWindowHeight(height);
        }
    }
}
