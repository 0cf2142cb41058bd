// Stand-in for Xilium.CefGlue's V8 types (CefV8Context, CefV8Value, CefV8Handler, CefV8Exception): a plain stand-in for
// the renderer's JavaScript engine. A context holds a global object; functions made with CreateFunction call their
// CefV8Handler as CEF would. TryEval understands only what the callers send through it: a global name (a.b.c), or a
// call of a global function with literal arguments (strings, numbers, true/false, null).
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Xilium.CefGlue
{
    public enum CefV8PropertyAttribute
    {
        None = 0,
    }

    public sealed class CefV8Exception
    {
        internal CefV8Exception(string message)
        {
            Message = message;
        }

        public string Message { get; private set; }
    }

    public abstract class CefV8Handler
    {
        protected abstract bool Execute(string name, CefV8Value obj, CefV8Value[] arguments, out CefV8Value returnValue, out string exception);

        internal bool Invoke(string name, CefV8Value obj, CefV8Value[] arguments, out CefV8Value returnValue, out string exception)
        {
            return Execute(name, obj, arguments, out returnValue, out exception);
        }
    }

    public sealed class CefV8Value
    {
        private enum Kind { Null, Bool, Double, String, Object, Function }

        private readonly Kind kind;
        private readonly object value;
        private readonly Dictionary<string, CefV8Value> properties;
        private readonly CefV8Handler handler;

        private CefV8Value(Kind kind, object value, CefV8Handler handler)
        {
            this.kind = kind;
            this.value = value;
            this.handler = handler;
            if (kind == Kind.Object || kind == Kind.Function)
            {
                properties = new Dictionary<string, CefV8Value>();
            }
        }

        public static CefV8Value CreateNull()
        {
            return new CefV8Value(Kind.Null, null, null);
        }

        public static CefV8Value CreateBool(bool value)
        {
            return new CefV8Value(Kind.Bool, value, null);
        }

        public static CefV8Value CreateString(string value)
        {
            return new CefV8Value(Kind.String, value, null);
        }

        public static CefV8Value CreateFunction(string name, CefV8Handler handler)
        {
            return new CefV8Value(Kind.Function, name, handler);
        }

        /// <summary>
        /// CreateObject and CreateDouble are internal here, so code outside these stubs cannot make
        /// objects or numbers, while CefGlue makes them public. There is no undefined value either.
        /// </summary>
        internal static CefV8Value CreateObject()
        {
            return new CefV8Value(Kind.Object, null, null);
        }

        internal static CefV8Value CreateDouble(double value)
        {
            return new CefV8Value(Kind.Double, value, null);
        }

        public bool IsNull
        {
            get { return kind == Kind.Null; }
        }

        public bool GetBoolValue()
        {
            return kind == Kind.Bool && (bool)value;
        }

        /// <summary>
        /// As in V8, a value that is not a string gives an empty string.
        /// </summary>
        public string GetStringValue()
        {
            return kind == Kind.String ? (string)value ?? "" : "";
        }

        public bool SetValue(string key, CefV8Value value, CefV8PropertyAttribute attribute)
        {
            if (properties == null)
            {
                return false;
            }
            lock (properties)
            {
                properties[key] = value;
            }
            return true;
        }

        public CefV8Value GetValue(string key)
        {
            if (properties == null)
            {
                return null;
            }
            lock (properties)
            {
                CefV8Value v;
                return properties.TryGetValue(key, out v) ? v : null;
            }
        }

        /// <summary>
        /// Calls a function value: its handler's Execute gets the function's name, the "this" object and the arguments.
        /// Returns null when the handler reports an exception or does not handle the call.
        /// </summary>
        public CefV8Value ExecuteFunction(CefV8Value obj, CefV8Value[] arguments)
        {
            string exception;
            return Call(obj, arguments, out exception);
        }

        internal CefV8Value Call(CefV8Value obj, CefV8Value[] arguments, out string exception)
        {
            exception = null;
            if (kind != Kind.Function)
            {
                exception = "TypeError: not a function";
                return null;
            }
            CefV8Value returnValue;
            if (!handler.Invoke((string)value, obj, arguments, out returnValue, out exception) || exception != null)
            {
                return null;
            }
            // A handler that returns true but leaves the return value unset gives null here, while
            // in V8 the call gives undefined.
            return returnValue ?? new CefV8Value(Kind.Null, null, null);
        }

        internal static CefV8Value FromToken(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.String:
                    return CreateString((string)token);
                case JTokenType.Boolean:
                    return CreateBool((bool)token);
                case JTokenType.Integer:
                case JTokenType.Float:
                    return CreateDouble((double)token);
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return CreateNull();
                default:
                    throw new FormatException("unsupported literal: " + token);
            }
        }
    }

    public sealed class CefV8Context
    {
        private readonly CefFrame frame;
        private readonly CefV8Value global = CefV8Value.CreateObject();

        internal CefV8Context(CefFrame frame)
        {
            this.frame = frame;
        }

        public CefFrame GetFrame()
        {
            return frame;
        }

        public CefV8Value GetGlobal()
        {
            return global;
        }

        public bool TryEval(string code, string scriptUrl, int startLine, out CefV8Value returnValue, out CefV8Exception exception)
        {
            returnValue = null;
            exception = null;
            string error;
            try
            {
                // The script URL and start line are ignored, so an exception carries only its
                // message. CEF's exception also reports the script's source and line number.
                returnValue = Eval((code ?? "").Trim().TrimEnd(';').Trim(), out error);
            }
            catch (Exception ex)
            {
                error = "SyntaxError: " + ex.Message;
            }
            if (error != null)
            {
                returnValue = null;
                exception = new CefV8Exception(error);
                return false;
            }
            return true;
        }

        private CefV8Value Eval(string code, out string error)
        {
            error = null;
            int open = code.IndexOf('(');
            string name = open < 0 ? code : code.Substring(0, open).Trim();
            if (!IsName(name) || name == "true" || name == "false" || name == "null")
            {
                // Any code that is not a name or a call must be one JSON literal. So 1+2 makes
                // JArray.Parse throw and is reported as a SyntaxError, where V8 would give 3.
                JArray literal = JArray.Parse("[" + code + "]");
                if (literal.Count != 1)
                {
                    throw new FormatException(code);
                }
                return CefV8Value.FromToken(literal[0]);
            }
            CefV8Value obj = null;
            CefV8Value target = global;
            foreach (string part in name.Split('.'))
            {
                obj = target;
                target = obj == null ? null : obj.GetValue(part);
                if (target == null)
                {
                    error = "ReferenceError: " + name + " is not defined";
                    return null;
                }
            }
            if (open < 0)
            {
                return target;
            }
            if (!code.EndsWith(")"))
            {
                throw new FormatException(code);
            }
            // Arguments must be JSON literals. A call such as f(a), where a is a global name,
            // fails to parse and becomes a SyntaxError, while V8 would pass the value of a.
            JArray args = JArray.Parse("[" + code.Substring(open + 1, code.Length - open - 2) + "]");
            CefV8Value[] arguments = new CefV8Value[args.Count];
            for (int i = 0; i < args.Count; i++)
            {
                arguments[i] = CefV8Value.FromToken(args[i]);
            }
            return target.Call(obj, arguments, out error);
        }

        private static bool IsName(string name)
        {
            if (name.Length == 0)
            {
                return false;
            }
            foreach (string part in name.Split('.'))
            {
                if (part.Length == 0 || char.IsDigit(part[0]))
                {
                    return false;
                }
                foreach (char c in part)
                {
                    if (!char.IsLetterOrDigit(c) && c != '_' && c != '$')
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
