using System.Reflection;

namespace PredictionTests.PredictionPDFExport;

/// <summary>
/// Stand-in for an interface: each call is answered by its method name from the map, else with
/// the default of its return type.
/// </summary>
public class Stub<T> : DispatchProxy
{
    private Dictionary<string, object> _answers;

    public static T With(Dictionary<string, object> answers)
    {
        T stub = Create<T, Stub<T>>();
        ((Stub<T>)(object)stub)._answers = answers;
        return stub;
    }

    protected override object Invoke(MethodInfo method, object[] args) =>
        _answers.TryGetValue(method.Name, out var answer) ? answer
        : method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
}
