/*
 * Picks the help manual PDF that matches the current UI language during initialization and
 * publishes its path through the generated observable property. If no localized file exists in the
 * Help folder next to the executable, it falls back to the English manual.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Extensions.Logging;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;

namespace MappingTools.ViewModels {
    public partial class HelpViewModel : BaseViewModel {
        private readonly ILogger<HelpViewModel> _logger;

        [ObservableProperty]
        private string _pdfFile;

        public HelpViewModel(ILogger<HelpViewModel> logger) {
            _logger = logger;
        }

        public override async Task InitializeAsync(object sender) {
            await base.InitializeAsync(sender);

            await Task.Delay(1);
            
            // For the culture de-DE this yields "de", so the lookup targets
            // Help/manual_MappingTools_de.pdf.
            string language = CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToLower();
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            string pdfPath = Path.Combine(baseDir, "Help", $"manual_MappingTools_{language}.pdf");
            
            if (!File.Exists(pdfPath)) {
                pdfPath = Path.Combine(baseDir, "Help", "manual_MappingTools_en.pdf");
            }

            // Assigning through the generated property raises change notification, so bound views
            // receive the chosen path.
            PdfFile = pdfPath;
        }
    }
}
