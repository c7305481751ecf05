-- Stand-in for the Sage 300 API: the tables of the sample company, as the plug-in names them.
-- One column a line, each after a leading comma; text compares without regard to case; dates are
-- DATE (yyyyMMdd) and times TIME (hhmmsscc), both kept as numbers.

CREATE TABLE ARCUS (
    IDCUST TEXT COLLATE NOCASE NOT NULL
  , NAMECUST TEXT COLLATE NOCASE
  , PRIMARY KEY (IDCUST)
);

CREATE TABLE APVEN (
    VENDORID TEXT COLLATE NOCASE NOT NULL
  , VENDNAME TEXT COLLATE NOCASE
  , PRIMARY KEY (VENDORID)
);

CREATE TABLE ICITEM (
    ITEMNO TEXT COLLATE NOCASE NOT NULL
  , FMTITEMNO TEXT COLLATE NOCASE
  , [DESC] TEXT COLLATE NOCASE
  , CATEGORY TEXT COLLATE NOCASE
  , STOCKITEM SMALLINT
  , PRIMARY KEY (ITEMNO)
);
