// Imported by PreGameController; nothing in it is used.
namespace LanraLix.Tools
{
}
