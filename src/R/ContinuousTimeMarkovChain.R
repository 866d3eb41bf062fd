# One-year rating transition matrix of a portfolio of rating histories, estimated as a
# continuous-time Markov chain (duration method); the last state, default, is absorbing.
library(expm)

ContinuousTimeMarkovChain <- function(getPortfolio) {
  states <- levels(getPortfolio$Rating)
  p <- getPortfolio[order(getPortfolio$ID, getPortfolio$Start), ]
  k <- length(states)
  same <- p$ID[-1] == p$ID[-nrow(p)]
  moves <- table(p$Rating[-nrow(p)][same], p$Rating[-1][same])
  time <- c(tapply(p$End - p$Start, p$Rating, sum, default = 0))
  Q <- matrix(moves, k) / time
  Q[time == 0, ] <- 0
  Q[k, ] <- 0
  diag(Q) <- 0
  diag(Q) <- -rowSums(Q)
  M <- expm(Q)
  dimnames(M) <- list(states, states)
  M
}
