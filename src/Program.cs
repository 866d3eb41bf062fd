/*
 * Starts the embedded R engine, builds the credit-model inputs as R vectors, then calls clsRtoCS
 * in a fixed order. The random portfolio data frame feeds the transition matrix step, and that
 * matrix feeds the CreditMetrics run, whose numeric matrix is printed before the engine is
 * disposed.
 */
using System;
using System.Linq;
using RDotNet;

namespace RtoCSharp
{
    class Program
    {
        static void Main(string[] args)
        {
            // This must run before GetInstance so the R installation can be located.
            REngine.SetEnvironmentVariables();
            // GetInstance returns the shared engine, the same one clsRtoCS holds in its field.
            REngine engine = REngine.GetInstance();
            engine.Initialize();

            NumericVector simNumber = engine.CreateNumericVector(new double[] { 10 });
            // Three exposures, matching the lengths of EAD_per_Exposure and BorrowerRatings and
            // the size of rho.
            NumericVector exposureCount = engine.CreateNumericVector(new double[] { 3 });
            NumericVector riskLessRate = engine.CreateNumericVector(new double[] { .03 });
            NumericVector EAD_per_Exposure = engine.CreateNumericVector(new double[] { 4000000, 1000000, 10000000 });
            NumericVector OverallLGD = engine.CreateNumericVector(new double[] { .45 });
            NumericVector corr = engine.CreateNumericVector(new double[] { .40 });
            CharacterVector BorrowerRatings = engine.CreateCharacterVector(new[] { "B1", "A2", "B3" }); // these ratings need to match the Ratings from the CTMC
            NumericVector ConfidenceLevel = engine.CreateNumericVector(new double[] { .99 });
            // A symmetric 3x3 matrix with ones on the diagonal, one row and column for each
            // exposure.
            NumericMatrix rho = engine.CreateNumericMatrix(new double[,] { { 1, .40, .60 }, { .40, 1, .5 }, { .60, .5, 1 } });
            CharacterVector CopulaType = engine.CreateCharacterVector(new[] { "Student" });
            NumericVector df = engine.CreateNumericVector(new double[] { 10 });
            // Editable Path
            // Where you are holding your R Code
            string getPath = AppContext.BaseDirectory.Replace('\\', '/') + "R";
            clsRtoCS NewPortfolio = new clsRtoCS();

            // Getting a Data Frame from an R Function
            DataFrame PortfolioDF = NewPortfolio.RandomPortfolio(getPath);

            // Getting a Matrix based off of a Data Frame (Portfolio)
            NumericMatrix CTMC = NewPortfolio.getTransitionMatrix(PortfolioDF, getPath);

            // Running CreditMetrics(CVaR) Function
            NumericMatrix ReturnResults = NewPortfolio.runCreditMetrics(CTMC, exposureCount, simNumber, riskLessRate, EAD_per_Exposure, OverallLGD, corr, BorrowerRatings, ConfidenceLevel, rho, CopulaType, df, getPath);

            Console.WriteLine(ReturnResults);

            engine.Dispose();
        }
    }
}
