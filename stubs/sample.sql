-- Sample rows of a register, for the tables of src/schema.sql.
INSERT INTO kafasql (fakey, faname, fataderzeitbeiwsnr, fahotel, fataart, fatauhrz, fatawsnr)
VALUES ('FA', 'Gasthof Zur Post', '001', 16, 1, 430, 0);

INSERT INTO kafapsql (fapwsnr, fapbez, fapwsart, fapomart, fapziaktualisieren, faptransfer, fapdisplay, fapgesperrt)
VALUES (1, 'Kasse Bar', 1, 0, 0, 0, 4, 0),
       (2, 'Kasse Restaurant', 0, 0, 0, 0, 0, 0),
       (3, 'Rezeption', 1, 0, 1, 0, 0, 0),
       (4, 'Orderman', 2, 1, 0, 0, 0, 0),
       (5, 'Handheld', 4, 0, 0, 0, 0, 0),
       (6, 'Kueche', 5, 0, 0, 0, 0, 0),
       (7, 'Kasse Terrasse', 1, 0, 0, 0, 0, 1);
