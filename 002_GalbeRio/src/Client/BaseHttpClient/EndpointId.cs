using System;

namespace GalbeRio.Client.BaseHttpClient
{
    /// <summary>
    /// Identifies one operation; the subclass tells which endpoint group (and so which API
    /// version) it belongs to, and Key() names it within that group.
    /// </summary>
    public abstract class EndpointId
    {
        readonly Enum _value;

        protected EndpointId(Enum value)
        {
            _value = value;
        }

        public string Key()
        {
            return _value.ToString();
        }

        public bool IsIn(Type endpointGroup)
        {
            return endpointGroup.IsInstanceOfType(this);
        }

        public override string ToString()
        {
            return GetType().Name + "." + Key();
        }
    }

    public class FirstEndpointId : EndpointId
    {
        public FirstEndpointId(FirstEndpointEnum value) : base(value)
        {
        }
    }

    public class SecondEndpointId : EndpointId
    {
        public SecondEndpointId(SecondEndpointEnum value) : base(value)
        {
        }
    }
}
