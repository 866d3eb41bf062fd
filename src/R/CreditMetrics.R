# One-year CreditMetrics credit VaR of N exposures from n simulated scenarios, with a Gaussian
# or a Student copula. M is the transition matrix, default in its last row and column.
cm.CVaR <- function(M, lgd, ead, N, n, r, rho, alpha, rating, CopulaType, df) {
  K <- ncol(M)
  spread <- -log(1 - lgd * M[, K])[-K]
  value <- outer(ead, c(exp(-(r + spread)), 1 - lgd))
  reference <- sum(ead * exp(-(r + spread[rating])))
  Z <- matrix(rnorm(n * N), n, N) %*% chol(rho)
  q <- qnorm
  if (CopulaType == "Student") {
    Z <- Z / sqrt(rchisq(n, df) / df)
    q <- function(p) qt(p, df)
  }
  V <- 0
  for (i in 1:N) {
    cuts <- q(cumsum(rev(M[rating[i], ])))[-K]
    V <- V + value[i, K - findInterval(Z[, i], cuts)]
  }
  -quantile(V - reference, 1 - alpha, names = FALSE)
}
