// Stand-in for Syncfusion's SfPdfViewer (not served here): no PDF renderer; a label says which document it
// holds (its page count and size).
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace Syncfusion.SfPdfViewer.XForms
{
    public class SfPdfViewer : ContentView
    {
        public static readonly BindableProperty InputFileStreamProperty = BindableProperty.Create(
            nameof(InputFileStream), typeof(Stream), typeof(SfPdfViewer), null,
            propertyChanged: (b, o, n) => ((SfPdfViewer)b).Show((Stream)n));

        /// <summary>A page object: "/Type /Page" not followed by more letters (so not "/Pages").</summary>
        static readonly Regex PageObject = new Regex(@"/Type\s*/Page(?![A-Za-z])");

        readonly Label _label = new Label { Text = "Aucun document PDF" };

        public SfPdfViewer()
        {
            Content = _label;
        }

        public Stream InputFileStream
        {
            get => (Stream)GetValue(InputFileStreamProperty);
            set => SetValue(InputFileStreamProperty, value);
        }

        /// <summary>Reads a copy of the document and puts the stream back where it was.</summary>
        void Show(Stream stream)
        {
            if (stream == null)
            {
                _label.Text = "Aucun document PDF";
                return;
            }

            long start = stream.CanSeek ? stream.Position : 0;
            var copy = new MemoryStream();
            stream.CopyTo(copy);
            if (stream.CanSeek)
            {
                stream.Position = start;
            }

            byte[] bytes = copy.ToArray();
            int pages = PageObject.Matches(Encoding.ASCII.GetString(bytes)).Count;
            _label.Text = "Document PDF : " + pages + " page(s), " + bytes.Length + " octets";
        }
    }
}
