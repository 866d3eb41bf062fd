/*
 * Each test starts or reuses the process's one embedded R session, calls a clsRtoCS method with
 * RPath, binds the result in R and checks it with stopifnot, so a failed check throws from
 * Evaluate; the last test instead runs the built program and checks its printed output.
 */
using System;
using System.Diagnostics;
using RDotNet;
using RtoCSharp;
using Xunit;

// One R per process: the tests share it and must not run in parallel.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RtoCSharpTests
{
    static readonly string RPath = AppContext.BaseDirectory.Replace('\\', '/') + "R";

    /// <summary>
    /// Initialize returns at once after its first call, so every test after the first reuses the
    /// running session.
    /// </summary>
    static REngine R()
    {
        REngine.SetEnvironmentVariables();
        REngine engine = REngine.GetInstance();
        engine.Initialize();
        return engine;
    }

    [Fact]
    public void RandomPortfolioHasJoinedSpellsOnTheRatingScale()
    {
        REngine engine = R();
        engine.SetSymbol("p", new clsRtoCS().RandomPortfolio(RPath));
        // Each borrower's spells must start at 0, each start where the previous one ended, and the
        // last end at 5.
        engine.Evaluate(@"stopifnot(identical(names(p), c('ID', 'Rating', 'Start', 'End')),
            identical(levels(p$Rating), c('A1', 'A2', 'A3', 'B1', 'B2', 'B3', 'C', 'D')),
            all(sapply(split(p, p$ID), function(b) b$Start[1] == 0 && all(b$Start[-1] == head(b$End, -1)) && tail(b$End, 1) == 5)))");
    }

    [Fact]
    public void TransitionMatrixOfAKnownHistory()
    {
        REngine engine = R();
        // One borrower, rows out of order: A1 for 2 years, then A2 for 3.
        DataFrame portfolio = engine.Evaluate(@"data.frame(ID = 1, Start = c(2, 0), End = c(5, 2),
            Rating = factor(c('A2', 'A1'), levels = c('A1', 'A2', 'A3', 'B1', 'B2', 'B3', 'C', 'D')))").AsDataFrame();
        engine.SetSymbol("m", new clsRtoCS().getTransitionMatrix(portfolio, RPath));
        // A1 is left once in 2 years, a rate of 1/2, so it stays for a year with probability
        // exp(-1/2), about 0.61, and otherwise moves to A2; A2 and D are never left.
        engine.Evaluate(@"stopifnot(all.equal(m['A1', ], c(A1 = exp(-1/2), A2 = 1 - exp(-1/2), A3 = 0, B1 = 0, B2 = 0, B3 = 0, C = 0, D = 0)),
            m['A2', 'A2'] == 1, m['D', 'D'] == 1, all.equal(unname(rowSums(m)), rep(1, 8)))");
    }

    // A copula keeps the exposure's own default probability (.05): the VaR is its default loss
    // beyond it and 0 within it. A small df tells Student thresholds from normal ones.
    [Theory]
    [InlineData("Gaussian")]
    [InlineData("Student")]
    public void CreditVaROfOneExposure(string copula)
    {
        REngine engine = R();
        // Filled by column, so row A is (.95, .05) and row D is (0, 1): a one-year default chance
        // of .05.
        NumericMatrix M = engine.Evaluate("matrix(c(.95, 0, .05, 1), 2, dimnames = list(c('A', 'D'), c('A', 'D')))").AsNumericMatrix();
        Func<double, NumericVector> v = x => engine.CreateNumericVector(new[] { x });
        // The .05 default lies inside the .99 tail but outside the .92 one, which gives a VaR of
        // 0.
        foreach (var (alpha, loss) in new[] { (.99, "42.75"), (.92, "0") })
        {
            engine.SetSymbol("VaR", new clsRtoCS().runCreditMetrics(M, v(1), v(2000), v(0), v(100), v(.45), v(0),
                engine.CreateCharacterVector(new[] { "A" }), v(alpha), engine.CreateNumericMatrix(new double[,] { { 1 } }),
                engine.CreateCharacterVector(new[] { copula }), v(2), RPath));
            engine.Evaluate("stopifnot(all.equal(c(VaR), " + loss + "))");
        }
    }

    [Fact]
    public void ProgramPrintsTheCreditVaR()
    {
        using Process program = Process.Start(new ProcessStartInfo("dotnet", "RtoCSharp.dll")
            { WorkingDirectory = AppContext.BaseDirectory, RedirectStandardOutput = true });
        // Output is read to the end before waiting, so a full pipe cannot block the child.
        string output = program.StandardOutput.ReadToEnd();
        program.WaitForExit();
        Assert.Equal(0, program.ExitCode);
        // Expects R's print of a matrix row, "[1,]" then a number.
        Assert.Matches(@"\[1,\] +-?\d", output);
    }
}
