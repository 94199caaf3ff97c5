/*
 * Storage upload request; setting File makes Sender move these parameters into the query string
 * and post the file found at its local Path.
 */
using System;

namespace ClientAPI.Request.Storage
{
    public class UploadFileRequest : StorageRequest
    {
        public UploadFileRequest(string workspaceName, string path,Object.ApiFile file)
        {
            Params.Add("FileserverName", workspaceName);
            Params.Add("FileName", file.Name);
            Params.Add("Path", path);
            File =file;
        }

        public override string GetTask()
        {
            return "FileUpload";
        }
    }
}
