/*
 * Holds one parsed save file in a static field and converts it to and from the base64 blob
 * exchanged with the server. Each accessor first creates a default file if none is loaded.
 * Subscriptions and inventory backups are stored as integer fields in named records. Setters push
 * the re-encoded blob to AccountManager right away, while restoring the inventory does not upload
 * anything.
 */
using System;
using UnityEngine;

public static class BlobUtil
{
    private static SaveLoadManager.SaveLoadFile _data = null;

    public static bool AreYouSure;

    public static void SetDataBlobFromServer(string b64)
    {
        // The flag is set before the empty check, so it is true even when the server sent nothing.
        AreYouSure = true;

        if (string.IsNullOrEmpty(b64))
        {
            Debug.LogWarning("[BlobUtil]: Server returned nothing, default blob");
            _data = new SaveLoadManager.SaveLoadFile();
            return;
        }

        // Convert.FromBase64String throws a FormatException when the text is not valid base64, and
        // _data keeps its previous value in that case.
        var blob = Convert.FromBase64String(b64);
        _data = SaveLoadManager.ParseSaveLoadBytes(blob);
    }

    public static string GetBlob()
    {
        CheckInstance();
        var bytes = SaveLoadManager.ConvertToBytes(_data);
        var data = Convert.ToBase64String(bytes);

        Debug.Log("Base 64 String Representation of Data:\n" + data);

        return data;
    }

    public static int GetSubscriptions()
    {
        CheckInstance();
        // Here the lookups pass true, unlike the restore path, which passes false and checks for
        // null.
        var notificationRecord = _data.GetSaveLoadRecord("Notifications", true);
        var field = notificationRecord.GetSaveLoadField("Topics", true);
        return field.Integer;
    }

    public static void SetSubscriptions(int topics)
    {
        CheckInstance();
        var notificationRecord = _data.GetSaveLoadRecord("Notifications", true);
        var field = notificationRecord.GetSaveLoadField("Topics", true);
        field.Integer = topics;
        // Each change re-encodes and uploads the whole blob, not just the changed field.
        AccountManager.Instance.UpdateDataBlob(GetBlob());
    }

    public static void SetInventoryBackup()
    {
        CheckInstance();
        var record = _data.GetSaveLoadRecord("InventoryBackup", true);

        if (record == null)
        {
            return;
        }

        var enumVals = Utils.GetEnumValues<RCRID>();

        foreach (var rcr in enumVals)
        {
            var count = Inventory.Instance.CountOf(rcr);
            // Each RCRID value is stored under a field named by its enum name, holding the current
            // inventory count.
            var field = record.GetSaveLoadField(rcr.ToString(), true);
            field.Integer = count;
        }

        AccountManager.Instance.UpdateDataBlob(GetBlob());
    }

    public static void RestoreFromInventoryBackup()
    {
        CheckInstance();
        var record = _data.GetSaveLoadRecord("InventoryBackup", false);

        if (record == null)
        {
            Debug.LogWarning("[BlobUtil]: record is null cannot restore inventory");
            return;
        }

        var enumVals = Utils.GetEnumValues<RCRID>();

        foreach (var rcr in enumVals)
        {
            var field = record.GetSaveLoadField(rcr.ToString(), false);

            if (field == null)
            {
                continue;
            }

            var needed = field.Integer;
            var count = Inventory.Instance.CountOf(rcr);

            // Restoring only tops up and never removes items. For example, a backup of 5 with 3
            // held adds 2, while a backup of 2 with 3 held changes nothing.
            if (needed > count)
            {
                Inventory.Add(rcr, needed - count);
            }
        }
    }

    static void CheckInstance()
    {
        // The default file is created on first use, so callers never see a null _data.
        if (_data == null)
        {
            _data = new SaveLoadManager.SaveLoadFile();
        }
    }
}
