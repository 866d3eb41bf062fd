// Stand-in for R.NET (RDotNet): only the members that src/ calls, over the real R that runs
// embedded in this process through DynamicInterop's native calls. R does all the work.
using System;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using static DynamicInterop.NativeR;

namespace RDotNet
{
    public class SymbolicExpression
    {
        internal IntPtr Handle;

        public NumericMatrix AsNumericMatrix() => REngine.GetInstance().Call<NumericMatrix>("as.matrix(.x)", this);

        public DataFrame AsDataFrame() => REngine.GetInstance().Call<DataFrame>("as.data.frame(.x)", this);

        // R's own print of the value.
        public override string ToString() =>
            Text(REngine.GetInstance().Call<SymbolicExpression>("paste(capture.output(print(.x)), collapse = '\n')", this).Handle);
    }

    public class NumericVector : SymbolicExpression { }
    public class CharacterVector : SymbolicExpression { }
    public class NumericMatrix : SymbolicExpression { }
    public class DataFrame : SymbolicExpression { }

    // The one R session of the process: R cannot start again once it has ended.
    public class REngine : IDisposable
    {
        static readonly REngine instance = new REngine();
        bool started, ended;

        /// <summary>
        /// Unlike R.NET, whose GetInstance also initializes the engine by default, this stub only
        /// returns the shared instance, so Initialize must be called before anything is evaluated.
        /// </summary>
        public static REngine GetInstance() => instance;

        /// <summary>
        /// R_HOME is fixed to /usr/lib/R and kept if already set, where R.NET locates the R
        /// installation itself.
        /// </summary>
        public static void SetEnvironmentVariables() => setenv("R_HOME", "/usr/lib/R", 0);

        public void Initialize()
        {
            if (started) return;
            started = true;
            Marshal.WriteInt32(Global("R_SignalHandlers"), 0);
            Rf_initialize_R(3, new[] { "R", "--vanilla", "--quiet" });
            Marshal.WriteIntPtr(Global("R_CStackLimit"), new IntPtr(-1));
            setup_Rmainloop();
        }

        public NumericVector CreateNumericVector(double[] values) =>
            Evaluate<NumericVector>("c(" + string.Join(", ", values.Select(Number)) + ")");

        public CharacterVector CreateCharacterVector(string[] values) =>
            Evaluate<CharacterVector>("c(" + string.Join(", ", values.Select(v => "'" + v.Replace("\\", "\\\\").Replace("'", "\\'") + "'")) + ")");

        public NumericMatrix CreateNumericMatrix(double[,] values) =>
            Evaluate<NumericMatrix>("matrix(c(" + string.Join(", ", values.Cast<double>().Select(Number)) + "), " + values.GetLength(0) + ", byrow = TRUE)");

        public void SetSymbol(string name, SymbolicExpression value) => Rf_defineVar(Rf_install(name), value.Handle, Sexp("R_GlobalEnv"));

        public SymbolicExpression Evaluate(string code) => Evaluate<SymbolicExpression>(code);

        public void Dispose()
        {
            ended = true;
            Rf_endEmbeddedR(0);
        }

        static string Number(double value) => value.ToString("R", CultureInfo.InvariantCulture);

        internal T Call<T>(string code, SymbolicExpression x) where T : SymbolicExpression, new()
        {
            SetSymbol(".x", x);
            return Evaluate<T>(code);
        }

        // Parses the code and evaluates it in the global environment; returns the last value.
        T Evaluate<T>(string code) where T : SymbolicExpression, new()
        {
            if (ended) throw new ObjectDisposedException(nameof(REngine), "R has ended and cannot run again");
            IntPtr exprs = Rf_protect(R_ParseVector(Rf_protect(Rf_mkString(code)), -1, out int status, Sexp("R_NilValue")));
            try
            {
                if (status != 1) throw new Exception("R could not parse: " + code);
                IntPtr result = Sexp("R_NilValue");
                for (int i = 0; i < Rf_length(exprs); i++)
                {
                    result = R_tryEval(VECTOR_ELT(exprs, i), Sexp("R_GlobalEnv"), out int error);
                    if (error != 0) throw new Exception(Text(Evaluate("geterrmessage()").Handle).Trim());
                }
                R_PreserveObject(result);
                return new T { Handle = result };
            }
            finally
            {
                Rf_unprotect(2);
            }
        }
    }
}
