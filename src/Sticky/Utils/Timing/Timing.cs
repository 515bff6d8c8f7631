// The timing helpers of the framework live in Sticky.Utils (Timer); MultiplayerConnectionService still imports this namespace.
namespace Sticky.Utils.Timing
{
}
