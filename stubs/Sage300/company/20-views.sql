-- Stand-in for the Sage 300 API: the views of the sample company. A view stands on a table; a
-- detail view names its header view (PARENTVIEW) and takes the header's key fields; a view with a
-- NUMBERFIELD numbers a new record left blank there as NUMBERPREFIX + six digits.
CREATE TABLE SAGEVIEWS (
    VIEWID TEXT NOT NULL PRIMARY KEY
  , TABLENAME TEXT NOT NULL
  , PARENTVIEW TEXT
  , NUMBERFIELD TEXT
  , NUMBERPREFIX TEXT
);

INSERT INTO SAGEVIEWS (VIEWID, TABLENAME) VALUES ('AR0024', 'ARCUS');
INSERT INTO SAGEVIEWS (VIEWID, TABLENAME) VALUES ('AP0015', 'APVEN');
INSERT INTO SAGEVIEWS (VIEWID, TABLENAME) VALUES ('IC0310', 'ICITEM');
