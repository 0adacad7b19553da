-- exn's tables, for Firebird: the measured values and the host interface tables. Guids are stored as text.
create table MsrmntValues (MsrmntId varchar(36) not null, ProjId varchar(36), WBSItemId varchar(36) not null, "Value" double precision);
create table alcPMWPsInterfaceToACE (WPGID varchar(36) not null, aceWPId varchar(50));
create table alcPMWPsInterfaceToPrjv (WPGID varchar(36) not null, prjvCostCode varchar(50));
