using System;
using System.Windows;
using Portal.State;

namespace Portal.UI;

public partial class TargetStatusWindow : Window
{
    private readonly TargetStats _target;

    public TargetStatusWindow(TargetStats target)
    {
        InitializeComponent();
        _target = target ?? throw new ArgumentNullException(nameof(target));
        // PropertyChanged may be raised from a non-UI thread, so the refresh is marshalled to the
        // UI thread. The handler is detached when the window closes, so the target object does
        // not keep the closed window.
        System.ComponentModel.PropertyChangedEventHandler onTargetChanged = (_, _) => Dispatcher.Invoke(Refresh);
        _target.PropertyChanged += onTargetChanged;
        Closed += (_, _) => _target.PropertyChanged -= onTargetChanged;
        Refresh();
    }

    private void Refresh()
    {
        // Without a target, every line except the name is blanked.
        TargetName.Text = _target.HasTarget ? _target.Name : "No target";
        TargetLevel.Text = _target.HasTarget ? $"Level {_target.Level}" : "";
        TargetHp.Text = _target.HasTarget ? $"HP: {_target.Hp}/{_target.MaxHp}" : "";
        TargetStatus.Text = _target.HasTarget
            ? (_target.IsDead ? "Dead" : "Alive")
            : "";
    }

    private void CloseButton_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }
}
