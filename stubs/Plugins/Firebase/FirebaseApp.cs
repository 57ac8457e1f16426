// Stands in for the Firebase Unity SDK core (namespace Firebase): the dependency check, which passes on this device.
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase
{
	public enum DependencyStatus
	{
		Available,
		UnavailableDisabled,
		UnavailableInvalid,
		UnavilableMissing,
		UnavailablePermission,
		UnavailableUpdaterequired,
		UnavailableUpdating,
		UnavailableOther
	}

	public sealed class FirebaseApp
	{
		public static Task<DependencyStatus> CheckAndFixDependenciesAsync()
		{
			Debug.Log("[Firebase] CheckAndFixDependenciesAsync: Available");
			// Always Available; the real check inspects Google Play services.
			return Task.FromResult(DependencyStatus.Available);
		}
	}
}
