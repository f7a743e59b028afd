-- The ePS order database (SQLite). The start command creates App_Data/eps.db from this file.
CREATE TABLE IF NOT EXISTS Users (
    UserId   TEXT PRIMARY KEY, -- the channel user id
    NmHandlr TEXT NOT NULL,    -- the handler's name
    Section  TEXT NOT NULL,
    Email    TEXT NOT NULL
);

CREATE TABLE IF NOT EXISTS Orders (
    OrderNo      TEXT NOT NULL COLLATE NOCASE, -- 7 letters or digits
    OrderVer     TEXT NOT NULL,                -- the 3-digit amendment
    OrderDate    DATETIME NOT NULL,
    Status       INTEGER NOT NULL,             -- supplier: 1 New, 2 Read, 3 Answered, 4 Deleted
    StatusBuy    INTEGER NOT NULL,             -- buyer, the same codes
    BuyerId      TEXT NOT NULL REFERENCES Users (UserId),
    ReminderMail INTEGER NOT NULL DEFAULT 1,   -- 1 while reminder mails are sent
    PRIMARY KEY (OrderNo, OrderVer)
);
