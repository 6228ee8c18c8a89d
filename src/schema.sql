-- The tables that clsDBIF_ControlCenter reads and writes, with the columns that it names.
CREATE TABLE kafasql (
    fakey char(2),
    faname char(40),
    fataderzeitbeiwsnr char(20),
    fahotel integer,
    fawawi integer,
    fafibu integer,
    fatires integer,
    fapckimportar integer,
    faekarte integer,
    faimportga integer,
    famarketing integer,
    famobilereports integer,
    fatouchaktualtrans integer,
    fataart integer,
    fatauhrz integer,
    fatawsnr integer,
    falizenznr12 char(12),
    faablaufdatum integer
);

CREATE TABLE kafaxsql (
    faxfibu integer
);

CREATE TABLE kafapsql (
    fapwsnr integer,
    fapbez char(30),
    fapwsart integer,
    fapomart integer,
    fapziaktualisieren integer,
    faptouchaktual integer,
    faptransfer integer,
    fapdisplay integer,
    fapgesperrt integer
);

CREATE TABLE kafaccsql (
    facc_typ integer,
    facc_pepper_version integer,
    facc_pepper_concurr integer
);
