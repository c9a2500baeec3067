// The four types that JsonEnums.cs names and the Newtonsoft.Json package hides (IXmlNode is internal
// there) or lacks (the ObservableSupport event arguments).
namespace Newtonsoft.Json.Converters
{
    internal interface IXmlNode
    {
    }
}

namespace Newtonsoft.Json.ObservableSupport
{
    public class AddingNewEventArgs : System.EventArgs
    {
    }

    public class NotifyCollectionChangedEventArgs : System.EventArgs
    {
    }

    public class PropertyChangingEventArgs : System.EventArgs
    {
    }
}
