-- The example database, in SQLite's SQL: the file that stands in for an Access database.
CREATE TABLE categories (
    code CHAR(3) PRIMARY KEY,
    title VARCHAR(40) NOT NULL
);

CREATE TABLE products (
    id INTEGER PRIMARY KEY AUTOINCREMENT,
    name VARCHAR(50) NOT NULL,
    price DECIMAL(10,2) DEFAULT 0,
    category CHAR(3) REFERENCES categories (code) ON UPDATE CASCADE,
    added DATE,
    notes MEMO
);
CREATE UNIQUE INDEX products_name ON products (name);
CREATE INDEX products_category_added ON products (category, added);

CREATE TABLE orders (
    id INTEGER PRIMARY KEY AUTOINCREMENT,
    placed DATETIME NOT NULL
);

CREATE TABLE order_lines (
    order_id INTEGER NOT NULL REFERENCES orders (id) ON DELETE CASCADE,
    line SMALLINT NOT NULL,
    product_id INTEGER NOT NULL REFERENCES products (id),
    quantity INTEGER NOT NULL DEFAULT 1,
    PRIMARY KEY (order_id, line)
);

CREATE TABLE returns (
    order_id INTEGER NOT NULL,
    line SMALLINT NOT NULL,
    reason TEXT,
    FOREIGN KEY (order_id, line) REFERENCES order_lines (order_id, line)
);

CREATE VIEW order_details AS SELECT order_lines.order_id, products.name, order_lines.quantity FROM order_lines INNER JOIN products ON products.id = order_lines.product_id;
CREATE VIEW used_categories AS SELECT DISTINCT category FROM products;

INSERT INTO categories VALUES ('TEA', 'Tea'), ('CUP', 'Cups');
INSERT INTO products (name, price, category, added) VALUES ('Green tea', 4.50, 'TEA', '2026-01-10'), ('Mug', 7.25, 'CUP', NULL);
INSERT INTO orders (placed) VALUES ('2026-02-01 10:00:00');
INSERT INTO order_lines VALUES (1, 1, 1, 2), (1, 2, 2, 1);
