CREATE TABLE IF NOT EXISTS HistoricData (MarketSegmentId text, Token text, BarDate date, Open numeric, High numeric, Low numeric, Close numeric, Volume bigint);
CREATE TABLE IF NOT EXISTS TickData (MarketSegmentId text, Token text, TickTime timestamp, Price numeric, Volume bigint);
