using CommunityToolkit.Mvvm.Messaging;
using MappingTools.Core.Messaging;
using MappingTools.Services;
using System.Windows.Controls;

namespace MappingTools.Controls {
    public partial class DetailsControl : UserControl {
        public DetailsControl() {
            InitializeComponent();
            DataContext = this;

            // Guards against a second registration for this recipient, which would make the
            // messenger throw.
            if (!WeakReferenceMessenger.Default.IsRegistered<ProfileScrollToSelectedRuleMessage>(this)) {
                WeakReferenceMessenger.Default.Register<ProfileScrollToSelectedRuleMessage>(this, (_, message) => {
                    if (message.Value is not null) {
                        // Messenger callbacks can run on a non-UI thread; ScrollIntoView touches
                        // the list control, so it is marshalled onto this control's dispatcher.
                        Dispatcher.Invoke(() => {
                            profilePreviewList.ScrollIntoView(message.Value);
                        });
                    }

                });
            }
        }
    }
}
