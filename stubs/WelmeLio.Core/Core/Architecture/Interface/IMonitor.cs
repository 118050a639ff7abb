// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
namespace WelmeLio.Core.Architecture.Interface
{
    /// <summary>What a running task sees of its own progress: whether it may go on, its status text and its position.</summary>
    public interface IMonitor
    {
        /// <summary>False once the task has been cancelled: long loops stop when it turns false.</summary>
        bool Running { get; }

        /// <summary>Sets the message shown for the task; "&lt;%Status%&gt;" and "&lt;%TaskPosition%&gt;" are filled in when it is read.</summary>
        void SetMessageTemplate(string strTemplate);

        /// <summary>Starts a counted stage: its status text and how many steps it has.</summary>
        void Initialise(string strStatus, int intTaskSize);

        /// <summary>Starts a counted stage of the given number of steps.</summary>
        void Initialise(int intTaskSize);

        /// <summary>Starts a stage that is not counted.</summary>
        void Initialise(string strStatus);

        /// <summary>How many steps of the stage are done.</summary>
        void UpdateProgress(int intPosition);
    }
}
