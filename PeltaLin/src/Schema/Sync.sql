create table if not exists syncversion (entityName text not null primary key, version integer);
