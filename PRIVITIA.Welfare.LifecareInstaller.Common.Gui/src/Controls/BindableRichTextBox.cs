/*
 * Adds a bindable Document dependency property to RichTextBox. Its change callback copies each new
 * FlowDocument into the base RichTextBox.Document, so binding a view-model document replaces what
 * the box shows. The same FlowDocument instance is shared, so text typed in the box changes that
 * bound object.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Controls
{
    /// <summary>
    /// A RichTextBox that provides a bindable version that can be used in MVVM
    /// </summary>
    public class BindableRichTextBox : RichTextBox
    {
        /// <summary>
        /// The bindable <see cref="FlowDocument"/>
        /// </summary>
        public FlowDocument Document
        {
            // Reads the dependency property, not the base RichTextBox.Document, so the two differ
            // if the base document is replaced directly.
            get => (FlowDocument) GetValue(DocumentProperty);
            // Setting this goes through the dependency property, which calls OnDocumentChanged to
            // push the value into the base control.
            set => SetValue(DocumentProperty, value);
        }

        /// <summary>
        /// The bindable <see cref="FlowDocument"/> property.
        /// </summary>
        public static readonly DependencyProperty DocumentProperty = DependencyProperty.Register(nameof(Document), typeof(FlowDocument),
            typeof(BindableRichTextBox), new FrameworkPropertyMetadata(null, OnDocumentChanged));

        /// <summary>
        /// Sets the underlying <see cref="RichTextBox.Document"/> to the new value.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="args"></param>
        public static void OnDocumentChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((RichTextBox) obj).Document = (FlowDocument) args.NewValue;
        }

    }
}
