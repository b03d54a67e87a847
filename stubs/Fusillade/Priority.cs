// Stand-in for Fusillade: the Priority enum the services pass to ApiManager.GetApi. Only the values
// the app uses.
namespace Fusillade
{
    public enum Priority
    {
        Background,
        UserInitiated
    }
}
