// Stand-in for Telerik UI for WPF: RadWindow on WPF's Window, its Alert and Confirm dialogs on
// MessageBox.
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls;

/// <summary>
/// A window that can be shown again after it was closed, as the program keeps some windows as
/// singletons: closing hides it, and a modal ShowDialog returns when it is hidden.
/// </summary>
public class RadWindow : Window
{
    private bool _showingAsDialog;
    private bool? _dialogResult;

    /// <summary>
    /// Shows the window modally and returns the DialogResult it set before it was hidden: WPF
    /// clears DialogResult when the closing is cancelled, so it is kept here. Closed without a
    /// choice gives false.
    /// </summary>
    public new bool? ShowDialog()
    {
        _showingAsDialog = true;
        _dialogResult = null;
        base.ShowDialog();
        _showingAsDialog = false;
        return _dialogResult ?? false;
    }

    /// <summary>
    /// Called when the window is about to close; returning false keeps it open.
    /// </summary>
    protected virtual bool OnClosing()
    {
        return true;
    }

    protected override void OnClosing(CancelEventArgs e)
    {
        base.OnClosing(e);
        if (e.Cancel)
        {
            return;
        }

        e.Cancel = true;
        if (OnClosing())
        {
            // Only the first close ends the dialog; a Close() after setting DialogResult comes
            // when WPF has cleared it again.
            if (_showingAsDialog)
            {
                _showingAsDialog = false;
                _dialogResult = DialogResult;
            }

            Hide();
        }
    }

    public static void Alert(DialogParameters parameters)
    {
        Show(parameters, MessageBoxButton.OK);
    }

    public static void Confirm(DialogParameters parameters)
    {
        Show(parameters, MessageBoxButton.OKCancel);
    }

    private static void Show(DialogParameters parameters, MessageBoxButton buttons)
    {
        var text = parameters.Content switch
        {
            TextBlock textBlock => textBlock.Text,
            null => string.Empty,
            var content => content.ToString() ?? string.Empty
        };
        var caption = parameters.Header?.ToString() ?? string.Empty;
        var result = parameters.Owner is { IsVisible: true } owner
            ? MessageBox.Show(owner, text, caption, buttons)
            : MessageBox.Show(text, caption, buttons);

        bool? dialogResult = result switch
        {
            MessageBoxResult.OK or MessageBoxResult.Yes => true,
            MessageBoxResult.Cancel or MessageBoxResult.No => false,
            _ => null
        };
        parameters.Closed?.Invoke(null, new WindowClosedEventArgs { DialogResult = dialogResult });
    }
}

/// <summary>
/// What an Alert or Confirm dialog shows and whom it tells when it closes. MessageBox labels its
/// own buttons, so the button contents are kept but not shown.
/// </summary>
public class DialogParameters
{
    public object? Content { get; set; }
    public object? Header { get; set; }
    public Window? Owner { get; set; }
    public object? OkButtonContent { get; set; }
    public object? CancelButtonContent { get; set; }
    public EventHandler<WindowClosedEventArgs>? Closed { get; set; }
}

public class WindowClosedEventArgs : EventArgs
{
    /// <summary>
    /// True for OK, false for Cancel, null when the dialog was closed without a choice.
    /// </summary>
    public bool? DialogResult { get; set; }
}
