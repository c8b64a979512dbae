create table if not exists SystemSetting (Name text not null primary key, Value text);
