// Stand-in for the maker's background filing library (pelveVioFiling): a set of queued filing tasks.
using System.Collections.Generic;

namespace pelveVioFiling
{
    public interface IFilingTasks : IEnumerable<IFilingTask>
    {
        int Count { get; }
    }
}
