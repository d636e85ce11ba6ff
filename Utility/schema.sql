-- 本地数据库结构: SQLiteDBHelper creates a new store from this script.
-- INTEGER where the code converts to int or compares with numbers in SQL, TEXT for the "0"/"1" flags
-- that the models hold as strings, DATETIME for dates.

CREATE TABLE users (
    user_id INTEGER, tenant_id INTEGER, username TEXT, password TEXT, pwd_length INTEGER,
    nickname TEXT, pic TEXT, last_login_time DATETIME
);

CREATE TABLE books (
    book_id INTEGER, tenant_id INTEGER, book_name TEXT, create_time DATETIME, remark TEXT,
    currency_id INTEGER, last_time DATETIME, deleted INTEGER, ver TEXT, updated TEXT,
    data_id TEXT, is_default INTEGER
);

CREATE TABLE payees (
    payee_id INTEGER, tenant_id INTEGER, payee_name TEXT, book_id INTEGER, ver INTEGER,
    deleted TEXT, updated TEXT, email TEXT, mobile TEXT, im TEXT, remark TEXT, data_id INTEGER,
    group_code TEXT, favorite TEXT, is_default TEXT
);

CREATE TABLE accounts (
    account_id INTEGER, tenant_id INTEGER, subject_id INTEGER, book_id INTEGER, account_type TEXT,
    is_cashflow TEXT, is_pay TEXT, account_no TEXT, org_name TEXT, create_time DATETIME,
    co_subject_id INTEGER, co_amount DECIMAL, co_date DATETIME, co_day1 TEXT, co_day2 TEXT
);

CREATE TABLE subjects (
    subject_id INTEGER, tenant_id INTEGER, book_id INTEGER, pid INTEGER, subject_name TEXT,
    subject_code TEXT, rank TEXT, subject_cate INTEGER, drcr INTEGER, invisible TEXT, sort INTEGER,
    stick TEXT, is_default TEXT, create_time DATETIME, update_time DATETIME, remark TEXT,
    is_account TEXT, currency_id INTEGER, deleted TEXT, ver INTEGER, pic TEXT, favorite TEXT,
    data_id INTEGER
);

CREATE TABLE tags (
    tag_id INTEGER, tenant_id INTEGER, tag_name TEXT, book_id INTEGER, invisible TEXT,
    deleted TEXT, updated TEXT, tag_type TEXT, ver INTEGER, favorite TEXT, data_id INTEGER
);

CREATE TABLE voucher_tags (
    voucher_tag_id INTEGER, tenant_id INTEGER, tag_id INTEGER, voucher_id INTEGER,
    book_id INTEGER, ver INTEGER
);

CREATE TABLE vouchers (
    voucher_id INTEGER, tenant_id INTEGER, book_id INTEGER, action_type TEXT,
    trade_time DATETIME, activity TEXT, create_time DATETIME, update_time DATETIME, remark TEXT,
    payee_id INTEGER, tags TEXT, deleted INTEGER, ver TEXT, updated TEXT, pic TEXT,
    biz_type TEXT, data_id INTEGER
);

CREATE TABLE entrys (
    entry_id INTEGER, tenant_id INTEGER, book_id INTEGER, voucher_id INTEGER, sign INTEGER,
    drcr TEXT, subject_id INTEGER, mate_subject_id INTEGER, showable INTEGER, entry_no INTEGER,
    create_time DATETIME, trade_time DATETIME, update_time DATETIME, input_amount REAL,
    entry_type TEXT, currency_id TEXT, deleted INTEGER, paid_status TEXT, data_id INTEGER,
    amount REAL
);

CREATE TABLE newss (
    news_id INTEGER, tenant_id INTEGER, content TEXT, title TEXT, create_time DATETIME,
    scanned TEXT, data_id INTEGER
);

CREATE TABLE remotes (
    id INTEGER, text TEXT, address TEXT, port TEXT, username TEXT, password TEXT,
    "default" INTEGER
);

INSERT INTO remotes (id, text, "default") VALUES (0, '直接连接', 1);
INSERT INTO remotes (id, text, "default") VALUES (1, 'HTTP代理', 0);
INSERT INTO remotes (id, text, "default") VALUES (2, 'SOCKS5代理', 0);
INSERT INTO remotes (id, text, "default") VALUES (3, '使用系统代理', 0);

CREATE TABLE currencys (
    currency_id INTEGER, code TEXT, symbol TEXT, currency_name TEXT
);

INSERT INTO currencys VALUES (1, 'CNY', '¥', '人民币');
INSERT INTO currencys VALUES (2, 'USD', '$', '美元');
INSERT INTO currencys VALUES (3, 'HKD', 'HK$', '港币');
INSERT INTO currencys VALUES (4, 'EUR', '€', '欧元');
