/*
 * Holds the raw bytes of an uploaded file for a file reader. The array is stored as given,
 * including null when a request's content is blank.
 */
#nullable enable
namespace Lordetro.Em2s.Configuration.Services
{
    public sealed class MassImportFileContent
    {
        public MassImportFileContent(byte[] content)
        {
            this.Content = content;
        }

        public byte[] Content { get; }
    }
}
