-- The hospital database of the outlet medicine billing page (PostgreSQL; the SQL Server stand-in hands the
-- page's statements on as they are written). Loading it again keeps the data.
create table if not exists mastermedicine (
    hid int not null,
    group_name varchar(100) not null,
    Medicine_Id varchar(50) not null,
    medicineName varchar(100) not null,
    stock int not null default 0,
    outlet int not null default 0
);

-- the medicines the doctors prescribed, which the outlet sells
create table if not exists out_medicine (
    hid int not null,
    pid varchar(50) not null,
    pname varchar(100),
    phno varchar(20),
    did varchar(50),
    docname varchar(100),
    grpname varchar(100),
    medid varchar(50),
    medname varchar(100),
    quantity int,
    p_date timestamp,
    send_status varchar(1) not null default '0',
    billno varchar(20) not null default '----',
    s_date timestamp,
    send_info varchar(500),
    amount varchar(20) not null default '0'
);

-- one row a bill: insert into med_customer values(hid, bill, pname, docname, phno, '----', '0')
create table if not exists med_customer (
    hid int not null,
    bill varchar(20) not null,
    pname varchar(100),
    docname varchar(100),
    phno varchar(20),
    remarks varchar(100) not null default '----',
    amount varchar(20) not null default '0'
);

-- the lines of a bill: insert into cus_mid_details values(hid, bill, medid, medname, quantity, amount, date, grpname, '1')
create table if not exists cus_mid_details (
    hid int not null,
    bill varchar(20) not null,
    medid varchar(50),
    medname varchar(100),
    quantity int,
    amount varchar(20),
    s_date timestamp,
    grpname varchar(100),
    send_status varchar(1) not null default '1'
);

-- the hospital's current date and time
create or replace function HOS_righttime(hid int) returns timestamp
    language sql as 'select localtimestamp(0)';
