/*
 * Sets the shared controller and storage addresses that every request reads, and raises the
 * process-wide connection limit to 8192; call it before sending.
 */
using ClientAPI.Request;
using System;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace ClientAPI
{
    public static class Api
    {
        public static void Initialize(Uri pControllerUri, Uri pStorageUri)
        {
            Request.ControllerRequest.SetUri(pControllerUri);
            Request.StorageRequest.SetUri(pStorageUri);
            ServicePointManager.DefaultConnectionLimit = 8192;
        }
    }
}
