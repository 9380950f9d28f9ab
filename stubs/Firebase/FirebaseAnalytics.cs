// Stand-in for Firebase Analytics (Firebase.Analytics): nothing is sent; each logged event is kept, with
// its parameters, in FirebaseAnalytics.StandInLoggedEvents (the stand-in's own record) for tests to read.
// The event and parameter names are this stand-in's own values.
using System.Collections.Generic;

namespace Firebase.Analytics
{
    public class Parameter
    {
        private readonly string m_name;
        private readonly object m_value;

        public Parameter(string parameterName, string parameterValue)
        {
            m_name = parameterName;
            m_value = parameterValue;
        }

        public Parameter(string parameterName, long parameterValue)
        {
            m_name = parameterName;
            m_value = parameterValue;
        }

        public Parameter(string parameterName, double parameterValue)
        {
            m_name = parameterName;
            m_value = parameterValue;
        }

        internal string Name
        {
            get { return m_name; }
        }

        internal object Value
        {
            get { return m_value; }
        }
    }

    /// <summary>Not Firebase API: one event as logged, its parameter values being string, long or double.</summary>
    public sealed class StandInLoggedEvent
    {
        private readonly string m_name;
        private readonly Dictionary<string, object> m_parameters = new Dictionary<string, object>();

        internal StandInLoggedEvent(string name, Parameter[] parameters)
        {
            m_name = name;
            foreach (Parameter parameter in parameters ?? new Parameter[0])
            {
                m_parameters[parameter.Name] = parameter.Value;
            }
        }

        public string Name
        {
            get { return m_name; }
        }

        public IReadOnlyDictionary<string, object> Parameters
        {
            get { return m_parameters; }
        }
    }

    public static class FirebaseAnalytics
    {
        public const string EventAppOpen = "app_open";
        public const string EventSpendVirtualCurrency = "spend_virtual_currency";
        public const string EventEarnVirtualCurrency = "earn_virtual_currency";
        public const string EventEcommercePurchase = "ecommerce_purchase";
        public const string ParameterItemName = "item_name";
        public const string ParameterVirtualCurrencyName = "virtual_currency_name";
        public const string ParameterValue = "value";
        public const string ParameterCurrency = "currency";
        public const string ParameterTransactionId = "transaction_id";
        public const string ParameterItemId = "item_id";
        public const string ParameterItemLocationId = "item_location_id";

        private static readonly List<StandInLoggedEvent> s_logged = new List<StandInLoggedEvent>();

        /// <summary>Not Firebase API: every event logged since the last StandInEngine.Reset, oldest first.</summary>
        public static IReadOnlyList<StandInLoggedEvent> StandInLoggedEvents
        {
            get { return s_logged; }
        }

        public static void LogEvent(string name)
        {
            s_logged.Add(new StandInLoggedEvent(name, null));
        }

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            // Firebase drops an event whose name breaks its naming rules; this stub records every
            // call as given, whatever the name, null included.
            s_logged.Add(new StandInLoggedEvent(name, parameters));
        }

        public static void LogEvent(string name, string parameterName, double parameterValue)
        {
            LogEvent(name, new Parameter(parameterName, parameterValue));
        }

        public static void LogEvent(string name, string parameterName, int parameterValue)
        {
            LogEvent(name, new Parameter(parameterName, parameterValue));
        }

        public static void LogEvent(string name, string parameterName, long parameterValue)
        {
            LogEvent(name, new Parameter(parameterName, parameterValue));
        }

        public static void LogEvent(string name, string parameterName, string parameterValue)
        {
            LogEvent(name, new Parameter(parameterName, parameterValue));
        }

        internal static void StandInReset()
        {
            s_logged.Clear();
        }
    }
}
