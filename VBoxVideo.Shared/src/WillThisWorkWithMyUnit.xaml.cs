/*
 * User control that shows required unit information from a bindable dictionary; its hyperlink
 * sends a help request for the UnpgradeUnitPage content over the default weak-reference messenger.
 */
using CommunityToolkit.Mvvm.Messaging;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using VBoxVideo.Shared.Messages;

namespace VBoxVideo.Shared;

[CodeCoverageExclusion]
public partial class WillThisWorkWithMyUnit : UserControl
{
    public static string UnpgradeUnitPage = "UnpgradeUnitPage";

    /// <summary>
    /// Registered with a null default, so the dictionary stays null until a binding or caller sets
    /// it.
    /// </summary>
    public static readonly DependencyProperty RequiredUnitTypeInformationProperty =
        DependencyProperty.Register("RequiredUnitTypeInformation", typeof(Dictionary<string, string>), typeof(WillThisWorkWithMyUnit), new PropertyMetadata(null));
    public Dictionary<string, string> RequiredUnitTypeInformation
    {
        get { return (Dictionary<string, string>)GetValue(RequiredUnitTypeInformationProperty); }
        set { SetValue(RequiredUnitTypeInformationProperty, value); }
    }

    public WillThisWorkWithMyUnit()
    {
        InitializeComponent();
    }

    private void Hyperlink_Click(object sender, RoutedEventArgs e)
    {
        // A recipient of ShowHelpRequestMessage shows the content; with none registered, nothing
        // happens.
        WeakReferenceMessenger.Default.Send(ShowHelpRequestMessage.Create(UnpgradeUnitPage));
    }
}
