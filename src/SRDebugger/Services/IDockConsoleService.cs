/*
 * Contract for settable visibility, expansion and ConsoleAlignment state of a console.
 */
namespace SRDebugger.Services
{
    public interface IDockConsoleService
    {
        bool IsVisible { get; set; }

        bool IsExpanded { get; set; }

        ConsoleAlignment Alignment { get; set; }
    }
}
