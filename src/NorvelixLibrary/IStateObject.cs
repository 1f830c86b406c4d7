namespace NorvelixLibrary
{
    /// <summary>
    /// An object driven by a StateManager: it builds its states and asks for changes.
    /// </summary>
    public interface IStateObject
    {
        void InitState();

        void OnChangeState(State state);
    }
}
