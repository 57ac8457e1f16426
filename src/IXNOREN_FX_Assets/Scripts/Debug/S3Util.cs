/*
 * Credentials come from the AmazonLogin editor data on first use, and both clients are built from
 * them once. A push goes to the dev or production bucket and calls back with the bucket path or
 * the error message. A download reads only from the dev bucket and writes the object to a local
 * file.
 */
using System;
using System.IO;
using Amazon;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;
using UnityEngine;

// Pushes and fetches single files on the dev (or production) S3 bucket for the in-house tools.
public static class S3Util
{
    static AmazonLoginData sLogin;
    static IAmazonS3 sDevClient;
    static IAmazonS3 sProdClient;

    static bool Ready()
    {
        // Once the login is found, later calls skip this block; while it is missing, every call
        // retries the lookup and fails.
        if (sLogin == null)
        {
            sLogin = DataManager.Instance.GetDataForEditor<AmazonLoginData>(DataType.AmazonLogin);
            if (sLogin == null)
            {
                Debug.LogError("[S3Util]: No S3 credentials (AmazonLogin data)");
                return false;
            }
            // The dev client uses us-west-2 and the production client uses us-east-1.
            sDevClient = new AmazonS3Client(sLogin.AccessKey, sLogin.SecretKey, RegionEndpoint.USWest2);
            sProdClient = new AmazonS3Client(sLogin.AccessKey, sLogin.SecretKey, RegionEndpoint.USEast1);
        }
        return true;
    }

    public static void PushFile(string localPath, string remotePath, Action<bool, string> callback, bool production = false)
    {
        // On this failure the callback runs at once, before any request starts.
        if (!Ready() || !File.Exists(localPath))
        {
            callback(false, "Unable to push " + localPath);
            return;
        }

        PostObjectRequest request = new PostObjectRequest
        {
            Bucket = production ? sLogin.ProdBucket : sLogin.DevBucket,
            Key = remotePath,
            InputStream = new FileStream(localPath, FileMode.Open, FileAccess.Read, FileShare.Read),
            CannedACL = S3CannedACL.Private,
        };

        (production ? sProdClient : sDevClient).PostObjectAsync(request, (AmazonServiceResult<PostObjectRequest, PostObjectResponse> result) =>
        {
            // The file stream stays open until the request finishes, then it is closed whether the
            // push succeeded or not.
            request.InputStream.Dispose();
            if (result.Exception != null)
            {
                callback(false, result.Exception.Message);
                return;
            }
            callback(true, request.Bucket + "/" + remotePath);
        });
    }

    public static void DownloadFile(string localPath, string remotePath, Action<bool, string> callback)
    {
        if (!Ready())
        {
            callback(false, "Unable to download " + remotePath);
            return;
        }

        sDevClient.GetObjectAsync(sLogin.DevBucket, remotePath, (AmazonServiceResult<GetObjectRequest, GetObjectResponse> result) =>
        {
            if (result.Exception != null)
            {
                callback(false, result.Exception.Message);
                return;
            }

            // The local folder is created if needed, and any existing file at localPath is
            // overwritten.
            Directory.CreateDirectory(Path.GetDirectoryName(localPath));
            using (Stream input = result.Response.ResponseStream)
            using (FileStream output = File.Create(localPath))
            {
                input.CopyTo(output);
            }
            callback(true, localPath);
        });
    }
}
