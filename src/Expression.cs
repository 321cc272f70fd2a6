/*
 * Evaluates deferred expressions while turning failures into return values instead of exceptions.
 * IsNull reports null for a missing delegate, a null result or certain null-related exceptions.
 * TryEval and Eval also cast the result.
 */
using System;

internal static class Expression {
    public static bool IsNull(Func<object> expression) {
        try {
            if (expression == null)
                return true;

            if (expression.Invoke() == null)
                return true;
        }
        catch (NullReferenceException) {
            return true;
        }
        catch (ArgumentNullException) {
            return true;
        }

        return false;
    }

    public static bool TryEval<T>(Func<object> expression, out T obj) {
        obj = default(T);

        try {
            if (expression == null)
                return false;

            obj = (T)expression.Invoke();

            if (obj == null)
                return false;
        }
        catch {
            return false;
        }

        return true;
    }

    public static T Eval<T>(Func<object> expression) {
        var value = default(T);

        try {
            value = (T)expression.Invoke();
        }
        catch {
            return default(T);
        }

        return value;
    }
}
