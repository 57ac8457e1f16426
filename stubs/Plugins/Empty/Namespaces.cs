// Stands in for libraries the game's files import but never use (SimpleJSON, VikingCrewTools, Airtime.Localization, AwesomeTechnologies.AmazonAWS, Spine.Unity): a namespace each, so the `using` lines resolve.
namespace SimpleJSON
{
	internal static class NamespaceMarker
	{
	}
}

namespace VikingCrewTools.UI
{
	internal static class NamespaceMarker
	{
	}
}

namespace VikingCrewTools.UserPreference
{
	internal static class NamespaceMarker
	{
	}
}

namespace Airtime.Localization
{
	internal static class NamespaceMarker
	{
	}
}

namespace AwesomeTechnologies.AmazonAWS
{
	internal static class NamespaceMarker
	{
	}
}

namespace Spine.Unity
{
	internal static class NamespaceMarker
	{
	}
}
