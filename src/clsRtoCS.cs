using System;
using DynamicInterop;
using RDotNet;

namespace RtoCSharp
{
    /// <summary>
    /// Wraps the three R script calls, and each call passes its inputs to R as named symbols in the
    /// global environment.
    /// </summary>
    class clsRtoCS
    {
        /// <summary>
        /// GetInstance hands back the process-wide R engine, so this field and the engine in Main
        /// refer to the same R session.
        /// </summary>
        REngine engine = REngine.GetInstance(); //Needed for each class executing C# to R 
        // CreditMetrics
        // CTMC = Transtion Matrix for each Exposure
        // exposureCount = Count of the total value in the portfolio
        // simNumber = How many times to run the simulation 
        // riskLessRate = Interest Rate of an asset that has zero risk (Ex: Mortgage backed treasury bill) 
        // EAD_per_Exposure = The Exposure At Default value for each exposure
        // OverallLGD = The total portfolio Loss Given Default number
        // rho = the entire portfolio's correlation matrix
        // ConfidenceLevel = the expected loss based on confidence percentage
        // CopulaType = what copula was used prior during the simulation
        // df = how many degrees of freedom assigned to the run
        public NumericMatrix runCreditMetrics(NumericMatrix CTMC, NumericVector exposureCount, NumericVector simNumber, NumericVector riskLessRate, NumericVector EAD_per_Exposure, NumericVector OverallLGD, NumericVector corr, CharacterVector BorrowerRatings, NumericVector ConfidenceLevel, NumericMatrix rho, CharacterVector CopulaType, NumericVector df, string getPath)
        {
            engine.Initialize();


            // Each symbol name set below must match the name used in the cm.CVaR call string,
            // since R resolves them by name.
            engine.SetSymbol("CTMC", CTMC);

            engine.SetSymbol("exposureCount", exposureCount);

            engine.SetSymbol("simNumber", simNumber);

            engine.SetSymbol("riskLessRate", riskLessRate);

            engine.SetSymbol("EAD_per_Exposure", EAD_per_Exposure);

            engine.SetSymbol("OverallLGD", OverallLGD);

            engine.SetSymbol("rho", rho); //The Whole correlation 

            engine.SetSymbol("BorrowerRatings", BorrowerRatings); //The Original Ratings of the Bonds

            engine.SetSymbol("ConfidenceLevel", ConfidenceLevel); //The Confidence Level

            engine.SetSymbol("CopulaType", CopulaType); //The Type of Copula

            engine.SetSymbol("df", df);

            // The path is spliced inside single quotes in R code, so it should use forward slashes
            // and contain no single quote.
            string CreditMetricsScript = "source('" + getPath + "/CreditMetrics.R')"; //Pulling in the CreditMetrics function

            engine.Evaluate(CreditMetricsScript); 

            // The arguments are positional, so their order must follow the cm.CVaR signature
            // rather than the order of the SetSymbol calls.
            NumericMatrix ListValuesfromCreditMetrics =
            engine.Evaluate(" cm.CVaR(CTMC,OverallLGD,EAD_per_Exposure,exposureCount,simNumber,riskLessRate,rho,ConfidenceLevel,BorrowerRatings,CopulaType, df)").AsNumericMatrix();

            return ListValuesfromCreditMetrics;
        }
        // Create the portfolio
        public DataFrame RandomPortfolio(string getPath)
        {

            engine.Initialize();

            // The script has to be sourced first so that GenerateRandomPortfolio exists in the
            // session before it is called.
            string PortfolioScript = "source('" + getPath + "/GenerateRandomPortfolio.R')";

            engine.Evaluate(PortfolioScript);

            DataFrame Portfolio = engine.Evaluate("GenerateRandomPortfolio()").AsDataFrame();

            return Portfolio;
        }
        
    // ContinuousTimeMarkovChain
    // getPortfolio = the portfolio to use as the foundational portfolio to build a new TransMatrix
    // getPath = The file where it's easy to find the R scripts needed

    public NumericMatrix getTransitionMatrix(DataFrame getPortfolio, string getPath)
    {
        // Important for connecting C# to R
        engine.Initialize();

        // The data frame is exposed as getPortfolio because that is the name used in the call
        // below.
        engine.SetSymbol("getPortfolio", getPortfolio);

        string TransitionMatrixScript = "source('" + getPath + "/ContinuousTimeMarkovChain.R')";
        engine.Evaluate(TransitionMatrixScript);

        // The ratings in this matrix are the ones BorrowerRatings must match later.
        NumericMatrix CTMC_Matrix = engine.Evaluate("ContinuousTimeMarkovChain(getPortfolio)").AsNumericMatrix();

        return CTMC_Matrix;
    }

    }
}
