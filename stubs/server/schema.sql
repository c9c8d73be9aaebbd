-- The stand-in server's database, made at its first start; @base is the server's own address.
CREATE TABLE Introduce (
  IntroduceID TEXT PRIMARY KEY,
  ResourcePath TEXT,
  ResourceDesc TEXT,
  Memo TEXT
);
CREATE TABLE SysParm (
  SysParmID TEXT PRIMARY KEY,
  SysParmValue TEXT
);
INSERT INTO SysParm VALUES ('IntroduceWave', @base || 'files/introduce.wav');
INSERT INTO SysParm VALUES ('IntroduceDoc', @base || 'files/introduce.doc');
INSERT INTO SysParm VALUES ('IntroduceDemoDoc', @base || 'files/demo.doc');
INSERT INTO SysParm VALUES ('IntroduceVedioCodec', @base || 'files/codec.exe');
INSERT INTO Introduce VALUES ('1', @base || 'files/overview.wmv', '产品概览', '了解系统的主要功能');
INSERT INTO Introduce VALUES ('2', @base || 'files/orders.wmv', '订单录入', '演示如何录入和查询订单');
INSERT INTO Introduce VALUES ('3', '', '常见问题', '尚无视频');
