/*
 * Declares three string lookups: a base value plus download and document folder paths.
 */
namespace DorvoTix.Services
{
    public interface IBaseUrl
    {
        string Get();
        string GetDownloadFolderPath();
        string GetDocumentFolderPath();
    }
}
