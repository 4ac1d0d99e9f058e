// Stand-in for Telerik UI for WPF: RadPdfViewer without a PDF renderer. It names the document and
// opens it in the system's PDF viewer.
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.PdfViewer;

public class RadPdfViewer : ContentControl
{
    public static readonly DependencyProperty DocumentSourceProperty = DependencyProperty.Register(nameof(DocumentSource),
        typeof(object), typeof(RadPdfViewer), new PropertyMetadata(null, (d, _) => ((RadPdfViewer)d).ShowDocument()));

    public RadPdfViewer()
    {
        ShowDocument();
    }

    /// <summary>
    /// The path or URI of the PDF file.
    /// </summary>
    public object? DocumentSource
    {
        get => GetValue(DocumentSourceProperty);
        set => SetValue(DocumentSourceProperty, value);
    }

    private void ShowDocument()
    {
        var path = DocumentSource switch
        {
            Uri uri => uri.IsFile ? uri.LocalPath : uri.ToString(),
            var source => source?.ToString()
        };

        if (string.IsNullOrEmpty(path) || !File.Exists(path))
        {
            Content = new TextBlock { Text = path ?? string.Empty, Margin = new Thickness(8) };
            return;
        }

        var button = new Button { Content = Path.GetFileName(path), Margin = new Thickness(8), HorizontalAlignment = HorizontalAlignment.Left };
        button.Click += (_, _) => Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
        Content = button;
    }
}
