-- Stand-in schema of the bzprc host program's own database: the price list (file36 products, file48
-- suppliers, file49 supplier prices) and the master structures, with the columns that exn's dialog reads.
create table file36 (lst_productcode integer not null primary key, lst_name varchar(100), lst_description varchar(250));
create table file48 (sul_supplier_code integer not null primary key, sul_supplier_name char(40));
create table file49 (slp_productcode integer not null, slp_supplier integer not null, slp_supplierprice_1 double precision);
create table master_structure_view (stv_id integer not null primary key, stv_level integer, stv_name varchar(100),
  stv_description varchar(250), stv_cost double precision, stv_pricing char(20));
