/*
 * Declares an abstract method taking a JSON string and a ProductStore, implemented by subclasses.
 */
using Utilities;

namespace MechEngLib
{
    public abstract class UnitFactory
    {
        public abstract void GetProducts(string JsonString, ProductStore products);

    }
}
