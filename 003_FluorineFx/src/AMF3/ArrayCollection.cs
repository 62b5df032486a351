using System.Collections.Generic;

namespace FluorineFx.AMF3
{
    /// <summary>
    /// Local counterpart of Flex's flex.messaging.io.ArrayCollection.
    /// </summary>
    public class ArrayCollection : List<object>
    {
    }
}
