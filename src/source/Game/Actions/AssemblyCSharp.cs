// Imported by HideSolveAction, ProcessBoostsAction, ShowEndGameDialogsAction (MonoDevelop's default namespace); nothing in it is used.
namespace AssemblyCSharp
{
}
