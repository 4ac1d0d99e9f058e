/*
 * Code-behind for a details panel that forwards grid row edits and the geometry choice to
 * view-model commands, and scrolls the profile preview list to a rule announced through the
 * weak-reference messenger.
 */
using CommunityToolkit.Mvvm.Messaging;
using MappingTools.Core.Messaging;
using MappingTools.Services;
using MappingTools.ViewModels;
using System.Windows.Controls;

namespace MappingTools.Controls {
    public partial class DetailsControl : UserControl {
        /// <summary>
        /// Null whenever the data context is not a DetailsViewModel, and the handlers below then
        /// skip their commands.
        /// </summary>
        private DetailsViewModel? ViewModel => DataContext as DetailsViewModel;

        public DetailsControl() {
            InitializeComponent();
            DataContext = this;

            // The set-info edits and the map geometry choice reach the view model as its commands'
            // event arguments.
            gridInfoZrm.RowEditEnded += (_, args) => ViewModel?.InfoEditZrmCommand.Execute(args);
            gridInfoZrs.RowEditEnded += (_, args) => ViewModel?.InfoEditZrsCommand.Execute(args);
            comboGeometry.SelectionChanged += (_, args) => ViewModel?.GeometryTypeChangedCommand.Execute(args);

            // Guarded so this instance registers for the message type only once.
            if (!WeakReferenceMessenger.Default.IsRegistered<ProfileScrollToSelectedRuleMessage>(this)) {
                WeakReferenceMessenger.Default.Register<ProfileScrollToSelectedRuleMessage>(this, (_, message) => {
                    if (message.Value is not null) {
                        // Invoke runs the scroll on the control's own UI thread.
                        Dispatcher.Invoke(() => {
                            profilePreviewList.ScrollIntoView(message.Value);
                        });
                    }

                });
            }
        }
    }
}
