# Random rating histories over a 5-year window: one row per spell (ID, Rating, Start, End).
GenerateRandomPortfolio <- function() {
  ratings <- c("A1", "A2", "A3", "B1", "B2", "B3", "C", "D")
  horizon <- 5
  spells <- lapply(1:300, function(id) {
    s <- sample(7, 1)
    start <- 0
    rows <- NULL
    repeat {
      end <- if (s == 8) horizon else min(horizon, start + rexp(1, 1 / 2))
      rows <- rbind(rows, data.frame(ID = id, Rating = ratings[s], Start = start, End = end))
      if (end == horizon) return(rows)
      s <- if (s == 1) 2 else s + sample(c(-1, 1), 1)
      start <- end
    }
  })
  portfolio <- do.call(rbind, spells)
  portfolio$Rating <- factor(portfolio$Rating, levels = ratings)
  portfolio
}
