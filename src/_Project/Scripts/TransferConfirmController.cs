/*
 * Fills one entry of the manifest push dialog: the title is the transfer's type, and the body
 * lists each data path whose value differs between the proposed and old manifests. Paths found
 * only in the old manifests are not listed. The body reads "No changes" when nothing differs or
 * the proposal is not ManifestsData.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

// A line of the manifest push dialog: which build's manifests change and how.
public class TransferConfirmController : DialogModule
{
	public Text Title;
	public Text Changes;

	public void SetData(TransferConfirmObject transfer)
	{
		Title.text = transfer.Type.ToString();

		ManifestsData proposal = transfer.Proposal as ManifestsData;
		ManifestsData old = transfer.Old as ManifestsData;
		StringBuilder changes = new StringBuilder();
		if (proposal != null)
		{
			foreach (KeyValuePair<string, ManifestData> manifest in proposal.Manifests)
			{
				ManifestData oldManifest = null;
				if (old != null)
				{
					// A manifest missing from the old set leaves oldManifest null, so all of its
					// paths are listed as new.
					old.Manifests.TryGetValue(manifest.Key, out oldManifest);
				}
				foreach (KeyValuePair<string, string> path in manifest.Value.DataPaths)
				{
					string oldPath = null;
					// TryGetValue sets oldPath to null when the key is missing, which shows as
					// "-". For example, an old "levels" of "a" and a new one of "b" gives the line
					// "levels: a -> b".
					if (oldManifest == null || !oldManifest.DataPaths.TryGetValue(path.Key, out oldPath) || oldPath != path.Value)
					{
						changes.AppendLine(path.Key + ": " + (oldPath ?? "-") + " -> " + path.Value);
					}
				}
			}
		}
		Changes.text = changes.Length > 0 ? changes.ToString() : "No changes";
	}
}
