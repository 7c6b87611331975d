// Stand-in for Zenject: factories whose Create builds the product through the container's binding.
using System;

namespace Zenject
{
    public interface IFactory<P1, TValue> { TValue Create(P1 p1); }

    public abstract class FactoryBase
    {
        internal Func<object[], object> Make;
    }

    public class Factory<P1, TValue> : FactoryBase
    {
        public virtual TValue Create(P1 p1) => (TValue)Make(new object[] { p1 });
    }

    public class Factory<P1, P2, TValue> : FactoryBase
    {
        public virtual TValue Create(P1 p1, P2 p2) => (TValue)Make(new object[] { p1, p2 });
    }

    public class Factory<P1, P2, P3, TValue> : FactoryBase
    {
        public virtual TValue Create(P1 p1, P2 p2, P3 p3) => (TValue)Make(new object[] { p1, p2, p3 });
    }

    public class Factory<P1, P2, P3, P4, TValue> : FactoryBase
    {
        public virtual TValue Create(P1 p1, P2 p2, P3 p3, P4 p4) => (TValue)Make(new object[] { p1, p2, p3, p4 });
    }
}
