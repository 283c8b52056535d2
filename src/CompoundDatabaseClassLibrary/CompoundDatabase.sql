-- Compound database schema (PostgreSQL): only the columns that MSMethodClassLibrary reads.
-- IonMode.IonMode and IonMode.Polarity hold MSDefinitions.InstrumentIonMode and MSDefinitions.Polarity as numbers;
-- IonDetails.TransMode holds a CompoundDatabase.TransMode name (PosMRM, NegativeMRM, NegativeSIR, PosSIR).

CREATE TABLE IonMode (
    ID integer PRIMARY KEY,
    Name text NOT NULL,
    IonMode integer NOT NULL,
    Polarity integer NOT NULL
);

CREATE TABLE Compound (
    ID integer PRIMARY KEY,
    Name text NOT NULL,
    Formula text NOT NULL DEFAULT '',
    Mass text NOT NULL DEFAULT '',
    Info text NOT NULL DEFAULT ''
);

CREATE TABLE AcquisitionDetails (
    ID integer PRIMARY KEY,
    ParentMass double precision NOT NULL,
    ProductMass double precision NOT NULL DEFAULT 0,
    CE double precision NOT NULL DEFAULT 0,
    CV double precision NOT NULL DEFAULT 0
);

CREATE TABLE IonDetails (
    ID integer PRIMARY KEY,
    IonModeID integer NOT NULL REFERENCES IonMode (ID),
    TransMode text NOT NULL,
    AcquisitionDetails1 integer REFERENCES AcquisitionDetails (ID),
    AcquisitionDetails2 integer REFERENCES AcquisitionDetails (ID),
    AcquisitionDetails3 integer REFERENCES AcquisitionDetails (ID),
    AcquisitionDetails4 integer REFERENCES AcquisitionDetails (ID),
    AcquisitionDetails5 integer REFERENCES AcquisitionDetails (ID)
);

CREATE TABLE QuantitationDetails (
    ID integer PRIMARY KEY,
    AnalysisID integer NOT NULL,
    MethodID integer NOT NULL DEFAULT 0,
    CompoundID integer NOT NULL REFERENCES Compound (ID),
    IonDetailsID integer NOT NULL REFERENCES IonDetails (ID),
    RT real NOT NULL DEFAULT 0,
    UseRRT boolean NOT NULL DEFAULT false,
    RRT real NOT NULL DEFAULT 0,
    RRTRefID integer
);
