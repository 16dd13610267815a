// Stand-in written for this project for the outside Templater20 engine (no registry serves it):
// the values a template is rendered with and the filter interface the program implements.
using System.Collections.Generic;

namespace Templater20
{
    public class ViewBag : Dictionary<string, object>
    {
    }
}

namespace Templater20.Filters
{
    /// <summary>
    /// A filter applied by "{{ value | ClassName }}"; found by its class name through reflection.
    /// </summary>
    public interface ITemplaterFilter
    {
        string Filter(string value);
    }
}
