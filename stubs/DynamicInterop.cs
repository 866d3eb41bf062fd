// Stand-in for DynamicInterop, R.NET's native layer: the calls into the real libR (Debian's
// r-base-core) and libc that the RDotNet stand-in makes.
using System;
using System.Runtime.InteropServices;

namespace DynamicInterop
{
    static class NativeR
    {
        [DllImport("libc")] public static extern int setenv(string name, string value, int overwrite);
        [DllImport("R")] public static extern void Rf_initialize_R(int argc, string[] argv);
        [DllImport("R")] public static extern void setup_Rmainloop();
        [DllImport("R")] public static extern void Rf_endEmbeddedR(int fatal);
        [DllImport("R")] public static extern IntPtr Rf_mkString(string text);
        [DllImport("R")] public static extern IntPtr R_ParseVector(IntPtr text, int n, out int status, IntPtr srcfile);
        [DllImport("R")] public static extern IntPtr R_tryEval(IntPtr expr, IntPtr env, out int error);
        [DllImport("R")] public static extern int Rf_length(IntPtr x);
        [DllImport("R")] public static extern IntPtr VECTOR_ELT(IntPtr x, long i);
        [DllImport("R")] public static extern IntPtr STRING_ELT(IntPtr x, long i);
        [DllImport("R")] public static extern IntPtr R_CHAR(IntPtr x);
        [DllImport("R")] public static extern IntPtr Rf_protect(IntPtr x);
        [DllImport("R")] public static extern void Rf_unprotect(int n);
        [DllImport("R")] public static extern void R_PreserveObject(IntPtr x);
        [DllImport("R")] public static extern IntPtr Rf_install(string name);
        [DllImport("R")] public static extern void Rf_defineVar(IntPtr symbol, IntPtr value, IntPtr env);

        // The address of one of libR's global variables.
        public static IntPtr Global(string name) =>
            NativeLibrary.GetExport(NativeLibrary.Load("R", typeof(NativeR).Assembly, null), name);

        // The value of one of libR's global SEXP variables, such as R_GlobalEnv.
        public static IntPtr Sexp(string name) => Marshal.ReadIntPtr(Global(name));

        // The first string of an R character vector.
        public static string Text(IntPtr x) => Marshal.PtrToStringUTF8(R_CHAR(STRING_ELT(x, 0)));
    }
}
