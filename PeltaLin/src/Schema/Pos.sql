create table if not exists Owner (Account text not null primary key, Version text);
