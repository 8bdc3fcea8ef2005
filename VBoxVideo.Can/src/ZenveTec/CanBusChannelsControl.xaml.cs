/*
 * Code-behind for a user control that shows the CAN signals of one bus inside an expander. Mouse
 * and touch presses that land on the disabled export or clear-all buttons are marked handled at
 * the expander's preview stage, so the expander does not act on them. The CanSettings dependency
 * property moves the control's PropertyChanged subscription from the old settings object to the
 * new one. Through that subscription, the list box selection is cleared when the selected signal
 * is no longer selectable. A single newly selected list item is written back to SelectedSignal on
 * the list box's data context.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using Racelogic.Utilities;

namespace ZenveTec;
/// <summary>
/// Contains the configurable CAN settings for a single CAN bus
/// </summary>
public partial class CanBusChannelsControl : UserControl
{

    /// <summary>
    ///     CanSettingsProperty
    /// </summary>
    public static readonly DependencyProperty CanSettingsProperty =
                    DependencyProperty.Register(nameof(CanSettings),
                                    typeof(CanSettings),
                                    typeof(CanBusChannelsControl),
                                    new PropertyMetadata(null, OnCanSettingsChanged));

    #region

    /// <summary>
    /// Initializes a new instance of the <see cref="CanBusChannelsControl"/> class.
    /// </summary>
    public CanBusChannelsControl()
    {

        this.InitializeComponent();
        // Preview events tunnel down from the expander before its children handle the press, so
        // setting Handled here stops the press before anything else processes it.
        this.channelsExpander.PreviewMouseDown += this.OnExpanderPreviewMouseDown;
        this.channelsExpander.PreviewTouchDown += this.OnExpanderPreviewTouchDown;
    }

    #endregion
    #region methods
    private void OnExpanderPreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
        // Each position is taken relative to the button being tested, so it can be checked against
        // that button's bounds, which start at 0,0.
        if (IsOverDisabledButton(this.exportBtn, e.GetPosition(this.exportBtn)) ||
            IsOverDisabledButton(this.clearAllBtn, e.GetPosition(this.clearAllBtn)))
        {
            e.Handled = true;
        }
    }

    private void OnExpanderPreviewTouchDown(object sender, TouchEventArgs e)
    {
        if (IsOverDisabledButton(this.exportBtn, e.GetTouchPoint(this.exportBtn).Position) ||
            IsOverDisabledButton(this.clearAllBtn, e.GetTouchPoint(this.clearAllBtn).Position))
        {
            e.Handled = true;
        }
    }

    /// <summary>
    /// Returns true only when all three hold: the button is disabled, the point lies in its
    /// ActualWidth by ActualHeight box, and a visual hit test at the point finds something. For
    /// example, a disabled 80x24 button gives false for (10,30), which is below the box.
    /// </summary>
    private static bool IsOverDisabledButton(Button button, Point relativePoint)
    {
        if (button.IsEnabled)
        {
            return false;
        }

        var buttonBounds = new Rect(0, 0, button.ActualWidth, button.ActualHeight);
        if (!buttonBounds.Contains(relativePoint))
        {
            return false;
        }

        // HitTest on the button searches only the button's own visual subtree, so a point over an
        // area with no hit-testable content returns null.
        return VisualTreeHelper.HitTest(button, relativePoint) is not null;
    }

    /// <summary>
    ///     CanSettings Property
    /// </summary>
    public CanSettings CanSettings
    {
        get => (CanSettings)this.GetValue(CanSettingsProperty);
        set => this.SetValue(CanSettingsProperty, value);
    }

    private static void OnCanSettingsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not CanBusChannelsControl control)
        {
            return;
        }

        // Unsubscribing first stops a settings object that is no longer bound from driving this
        // control; a null old or new value is skipped.
        if (e.OldValue is CanSettings oldSettings)
        {
            oldSettings.PropertyChanged -= control.CanSettings_PropertyChanged;
        }

        if (e.NewValue is CanSettings newSettings)
        {
            newSettings.PropertyChanged += control.CanSettings_PropertyChanged;
        }
    }

    private void CanSettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Setting SelectedItem to null raises SelectionChanged with no added items, and
        // canSignalsListBox_SelectionChanged ignores that case, so SelectedSignal keeps its value.
        if (string.Equals(e.PropertyName, nameof(this.CanSettings.SelectedSignal), StringComparison.Ordinal) &&
            !this.CanSettings.SelectableSignals.Contains(this.CanSettings.SelectedSignal))
        {
            this.canSignalsListBox.SelectedItem = null;
        }
    }

    private void canSignalsListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Only a selection of exactly one new item is copied back; a deselection adds nothing and
        // changes nothing.
        if (e.AddedItems.Count == 1)
        {
            ((ZenveTec.CanSettings)this.canSignalsListBox.DataContext).SelectedSignal = (CanSignal)e.AddedItems[0];
        }
    }

    #endregion
}
