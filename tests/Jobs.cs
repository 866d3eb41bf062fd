using System;
using RDotNet;
using RtoCSharp;
using Xunit;

// One R per process: the tests share it and must not run in parallel.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Jobs
{
    static readonly string RPath = AppContext.BaseDirectory.Replace('\\', '/') + "R";

    static REngine R()
    {
        REngine.SetEnvironmentVariables();
        REngine engine = REngine.GetInstance();
        engine.Initialize();
        return engine;
    }
}
