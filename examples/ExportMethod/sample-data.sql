-- Sample data for the compound database (load it after src/CompoundDatabaseClassLibrary/CompoundDatabase.sql).
-- Analysis 1: positive MRM compounds 30 and 31 (31 placed by its retention time relative to 30), negative MRM
-- compound 300, and SIR compound 41.
INSERT INTO IonMode VALUES (1, 'ES+', 0, 0), (2, 'ES-', 0, 1);
INSERT INTO Compound VALUES
    (30, 'Caffeine', 'C8H10N4O2', '194.08', 'Stimulant'),
    (31, 'Theophylline', 'C7H8N4O2', '180.06', 'Caffeine metabolite'),
    (300, 'Ibuprofen', 'C13H18O2', '206.13', ''),
    (41, 'Atrazine', 'C8H14ClN5', '215.09', 'Herbicide');
INSERT INTO AcquisitionDetails VALUES
    (1, 195.1, 138.1, 20, 30), (2, 195.1, 110.1, 25, 30), (3, 181.1, 124.1, 20, 35),
    (4, 205.1, 161.1, 10, 25), (5, 216.1, 0, 0, 30);
INSERT INTO IonDetails VALUES
    (1, 1, 'PosMRM', 1, 2, NULL, NULL, NULL),
    (2, 1, 'PosMRM', 3, NULL, NULL, NULL, NULL),
    (3, 2, 'NegativeMRM', 4, NULL, NULL, NULL, NULL),
    (4, 1, 'PosSIR', 5, NULL, NULL, NULL, NULL);
INSERT INTO QuantitationDetails VALUES
    (1, 1, 0, 30, 1, 3.2, false, 0, NULL),
    (2, 1, 0, 31, 2, 0, true, 0.8, 1),
    (3, 1, 0, 300, 3, 6.5, false, 0, NULL),
    (4, 1, 0, 41, 4, 5.0, false, 0, NULL);
